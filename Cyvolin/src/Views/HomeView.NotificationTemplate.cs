/*
 * Builds, in code, the view for one notification row: a vertical stack of two single-line labels
 * with a tap gesture. The top label joins the notification's date, sender and subject with " | "
 * separators, and the bottom label shows its content. Data reaches the labels through bindings on
 * each row's own binding context, while the tap goes up to the enclosing page's binding context.
 */
using JalteTo.Mobile.Core.Base;
using Cyvolin.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views {
    public partial class HomeView : ContentPageBase {
        #region " Methods "

        #region " DataTemplate Notification"

        /// <summary>
        /// Builds one notification row for the Home page's notification list (stackNotifications).
        /// </summary>
        private object LoadNotificationTemplate() {
            #region " GestureRecognizers "

            // Attached to the whole stack, so a tap anywhere in the row fires the command.
            var tapGestureRecognizer = new TapGestureRecognizer();

            #region " Command "

            // The row's binding context is the notification item, so the command is read from the
            // BindingContext of the nearest ContentPageBase ancestor instead; it resolves only
            // once the row sits inside such a page.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                                            new Binding(path: "BindingContext.CommandNotificationDetailTap",
                                                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPageBase))));

            #endregion " Command "

            #region " CommandParameter "

            // Path "." passes the row's own binding context, the notification item, as the command
            // parameter.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(path: "."));

            #endregion " CommandParameter "

            #endregion " GestureRecognizers "

            #region " Spans "

            var dateTimeSpan = new Span();
            // The converter is looked up in application resources each time a row is built, so
            // that key must already exist by then.
            dateTimeSpan.SetBinding(Span.TextProperty, new Binding("NotificationDateTime", converter: (IValueConverter)Application.Current.Resources["NotificationDateTimeOffsetTimeConverter"]));

            var senderSpan = new Span();
            senderSpan.SetBinding(Span.TextProperty, new Binding("Sender_FullName"));

            var subjectSpan = new Span();
            subjectSpan.SetBinding(Span.TextProperty, new Binding("Subject"));

            #endregion " Spans "

            // MaxLines 1 with TailTruncation keeps the header on one line, cutting long text at
            // the end rather than wrapping.
            var headerLabel = new Label {
                #region " Text "

                FormattedText = new FormattedString {
                    Spans = {
                            dateTimeSpan,
                            new Span {
                                Text = " | ",
                            },
                            senderSpan,
                            new Span {
                                Text = " | "
                            },
                            subjectSpan,
                        },
                },

                #endregion " Text "

                #region " MaxLines "

                MaxLines = 1,

                #endregion " MaxLines "

                #region " LineBreakMode "

                LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation,

                #endregion " LineBreakMode "

                #region " FontAttributes "

                FontAttributes = FontAttributes.Bold,

                #endregion " FontAttributes "
            };

            #region " FontSize "

            // A dynamic resource, so the font size follows later changes to "LittleSize" rather
            // than being fixed when the row is built.
            headerLabel.SetDynamicResource(Label.FontSizeProperty, "LittleSize");

            #endregion " FontSize "

            var contentLabel = new Label {
                #region " MaxLines "

                MaxLines = 1,

                #endregion " MaxLines "

                #region " LineBreakMode "

                LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation,

                #endregion " LineBreakMode "
            };

            #region " Text "

            // The line-break converter runs before the one-line limit, so the text is converted
            // before it is truncated.
            contentLabel.SetBinding(Label.TextProperty, new Binding("Content", converter: (IValueConverter)Application.Current.Resources["TextRemoveLineBreakConverter"]));

            #endregion " Text "

            #region " FontSize "

            contentLabel.SetDynamicResource(Label.FontSizeProperty, "LittleSize");

            #endregion " FontSize "

            // Zero spacing stacks the header directly on top of the content with no gap.
            return new StackLayout {
                Spacing = 0.0,

                GestureRecognizers = { tapGestureRecognizer },

                #region " Children "

                Children = { headerLabel, contentLabel }

                #endregion " Children "
            };
        }

        #endregion " DataTemplate Notification"

        #endregion " Methods "
    }
}
