/*
 * A table cell that shows a label and a text value and, when tapped, runs an optional command and
 * then asks the user for a new value through a text or date dialog. The tap handler reads the
 * bindable properties, writes the result back into Text and Value, and then calls
 * CommandValueChanged. If the cell's BindingContext is a ViewModelBase, its IsBusy flag blocks a
 * second tap while the dialog is open and is cleared once the handler finishes. Text binds two-way
 * by default, so a new value also reaches the bound source.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;
using JalteTo.Mobile.Core.Services;
using Acr.UserDialogs;
using JalteTo.Mobile.Core.Resources;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;

namespace JalteTo.Mobile.Controls
{
    /// <summary>
    /// Chooses which dialog the tap handler opens.
    /// </summary>
    public enum CustomViewCellPromptType
    {
        /// <summary>
        /// Free text through a string prompt, using InputType and the current Text.
        /// </summary>
        Text,
        /// <summary>
        /// A date picker, seeded from Value when Value already holds a DateTime.
        /// </summary>
        Date
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomViewCell : ViewCell
    {
        #region Properties

        /// <summary>
        /// Used as the dialog title in both kinds of prompt.
        /// </summary>
        public static BindableProperty LabelProperty =
                    BindableProperty.Create(
                        propertyName: "Label",
                        returnType: typeof(string),
                        declaringType: typeof(CustomViewCell),
                        defaultValue: default(string),
                        propertyChanged: null);

        public string Label { get { return (string)GetValue(LabelProperty); } set { SetValue(LabelProperty, value); } }

        public static BindableProperty TextProperty =
        BindableProperty.Create(
            propertyName: "Text",
            returnType: typeof(string),
            declaringType: typeof(CustomViewCell),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: OnTextChanged);

        /// <summary>
        /// Tells bindings to read TextPassword again, because that value is computed from Text and
        /// has no bindable property of its own.
        /// </summary>
        static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {

                CustomViewCell customViewCell = (CustomViewCell)bindable;

                // A null new value is announced too, so clearing Text while IsPassword is set
                // empties the masked label.
                if (customViewCell != null)
                {
                    if (customViewCell.IsPassword)
                        customViewCell.OnPropertyChanged("TextPassword");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }


        /// <summary>
        /// In date mode this holds the formatted date, while Value holds the DateTime.
        /// </summary>
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }



        /// <summary>
        /// A read-only mask with a fixed length, so a bound label never shows how long the real
        /// text is. For example, "ab" and "abcdefgh" both give ten asterisks, and null or "" give
        /// an empty string. A change is only announced while IsPassword is true.
        /// </summary>
        public string TextPassword

        {

            get

            {

                return !string.IsNullOrEmpty(Text) ? "**********" : string.Empty;

            }

        }


        /// <summary>
        /// Runs on every tap before any prompt opens, even when IsPromptEnabled is false.
        /// </summary>
        public static BindableProperty CommandTappedProperty =
                    BindableProperty.Create(
                        propertyName: "CommandTapped",
                        returnType: typeof(ICommand),
                        declaringType: typeof(CustomViewCell),
                        defaultValue: default(ICommand),
                        propertyChanged: null);

        public ICommand CommandTapped { get { return (ICommand)(GetValue(CommandTappedProperty)); } set { SetValue(CommandTappedProperty, value); } }

        public static BindableProperty CommandTappedParameterProperty =
                    BindableProperty.Create(
                        propertyName: "CommandTappedParameter",
                        returnType: typeof(object),
                        declaringType: typeof(CustomViewCell),
                        defaultValue: default(object),
                        propertyChanged: null);

        public object CommandTappedParameter { get { return GetValue(CommandTappedParameterProperty); } set { SetValue(CommandTappedParameterProperty, value); } }

        /// <summary>
        /// Passed to the text prompt only, and has no effect in date mode.
        /// </summary>
        public static BindableProperty InputTypeProperty =
                    BindableProperty.Create(
                        propertyName: "InputType",
                        returnType: typeof(InputType),
                        declaringType: typeof(CustomViewCell),
                        defaultValue: default(InputType),
                        propertyChanged: null);

        public InputType InputType { get { return (InputType)GetValue(InputTypeProperty); } set { SetValue(InputTypeProperty, value); } }

        /// <summary>
        /// When false, a tap only runs CommandTapped, with no dialog and no IsBusy change.
        /// </summary>
        public static BindableProperty IsPromptEnabledProperty =
            BindableProperty.Create(
                propertyName: "IsPromptEnabled",
                returnType: typeof(bool),
                declaringType: typeof(CustomViewCell),
                defaultValue: true,
                propertyChanged: null);

        public bool IsPromptEnabled
        {
            get { return (bool)GetValue(IsPromptEnabledProperty); }
            set { SetValue(IsPromptEnabledProperty, value); }
        }

        /// <summary>
        /// Only decides whether Text changes are passed on to TextPassword; Text is still stored in
        /// plain form.
        /// </summary>
        public static BindableProperty IsPasswordProperty =
        BindableProperty.Create(
            propertyName: "IsPassword",
            returnType: typeof(bool),
            declaringType: typeof(CustomViewCell),
            defaultValue: false,
            propertyChanged: null);

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        /// <summary>
        /// Receives the new text as a string in both modes, so in date mode the command gets the
        /// formatted date and not the DateTime.
        /// </summary>
        public static BindableProperty CommandValueChangedProperty =
        BindableProperty.Create(
            propertyName: "CommandValueChanged",
            returnType: typeof(ICommand),
            declaringType: typeof(CustomViewCell),
            defaultValue: default(ICommand),
            propertyChanged: null);

        public ICommand CommandValueChanged { get { return (ICommand)(GetValue(CommandValueChangedProperty)); } set { SetValue(CommandValueChangedProperty, value); } }

        public static BindableProperty PromptTypeProperty =
        BindableProperty.Create(
            propertyName: "PromptType",
            returnType: typeof(CustomViewCellPromptType),
            declaringType: typeof(CustomViewCell),
            defaultValue: null,
            propertyChanged: null);

        public CustomViewCellPromptType PromptType { get { return (CustomViewCellPromptType)(GetValue(PromptTypeProperty)); } set { SetValue(PromptTypeProperty, value); } }

        /// <summary>
        /// Holds the same string as Text in text mode, and a DateTime in date mode.
        /// </summary>
        public static BindableProperty ValueProperty =
        BindableProperty.Create(
            propertyName: "Value",
            returnType: typeof(object),
            declaringType: typeof(CustomViewCell),
            defaultValue: default(object),
            propertyChanged: null);

        public object Value { get { return GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        #endregion

        #region Constructor

        public CustomViewCell()
        {
            try
            {
                InitializeComponent();
                // Sets the prompt type in code, so a cell that never sets PromptType opens the
                // text prompt.
                PromptType = CustomViewCellPromptType.Text;

                // Removing the handler before adding it keeps a single subscription, so one tap
                // never runs the handler twice.
                Tapped -= CustomViewCell_Tapped;
                Tapped += CustomViewCell_Tapped;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Declared async void because it is an event handler, so exceptions are handled here and
        /// not passed back to the caller.
        /// </summary>
        private async void CustomViewCell_Tapped(object sender, EventArgs e)
        {
            ViewModelBase VM = null;
            bool isBusySet = false;
            
            // Any other kind of BindingContext, or none, leaves VM null, and then no busy check is
            // made at all.
            if (BindingContext is ViewModelBase viewModel)
                VM = viewModel;

            // A tap that arrives while the view model is already busy, such as a second tap while
            // the dialog is still open, is ignored.
            if (VM != null && VM.IsBusy)
                return;

            try
            {
                // isBusySet records that this call took the flag, so the finally block releases
                // only a flag it set itself.
                if (VM != null && IsPromptEnabled)
                    VM.IsBusy = isBusySet = true;

                if (CommandTapped != null && CommandTapped.CanExecute(CommandTappedParameter))
                    CommandTapped.Execute(CommandTappedParameter);

                if (IsPromptEnabled)
                {
                    switch (PromptType)
                    {
                        case CustomViewCellPromptType.Text:
                            // A null result means the user cancelled; an empty string is a valid
                            // answer and replaces the text.
                            string textResult = await MessageDialog.PromptStringAsync(null, this.Label, AppResources.Accept, AppResources.Cancel, Text, InputType);

                            if (textResult != null)
                            {
                                // Setting Text first fires OnTextChanged, so a password mask
                                // updates before Value and the command see the new text.
                                this.Text = textResult;
                                Value = this.Text;

                                if (CommandValueChanged != null && CommandValueChanged.CanExecute(textResult))
                                    CommandValueChanged.Execute(textResult);
                            }

                            break;
                        case CustomViewCellPromptType.Date:

                            DateTime? currentValue = null;

                            // A Value of any other type opens the picker with no date preselected.
                            if (Value is DateTime date)
                                currentValue = date;

                            DateTime? dateResult = await MessageDialog.PromptDateAsync(Label, currentValue);

                            if (dateResult.HasValue)
                            {
                                Value = dateResult;
                                // Gives a two-digit day, the abbreviated month name of the current
                                // culture and a four-digit year. Text is therefore shown in a
                                // fixed display format, not an invariant one.
                                Text = dateResult.Value.ToString("dd MMM yyyy");

                                if (CommandValueChanged != null && CommandValueChanged.CanExecute(Text))
                                    CommandValueChanged.Execute(Text);
                            }

                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the command, the dialog or the value-changed command end up here.
                // The finally block still resets IsBusy afterwards.
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                // Cleared exactly when set above, whatever IsPromptEnabled has become since.
                if (isBusySet)
                    VM.IsBusy = false;
            }
        }

        #endregion
    }
}
