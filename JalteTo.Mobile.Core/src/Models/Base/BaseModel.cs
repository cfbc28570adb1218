using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SQLite;

namespace JalteTo.Mobile.Core.Models.Base
{
    /// <summary>
    /// Base of the models: identified by GUID (the SQLite primary key, also sent to the server),
    /// with property notification. Deliberately not a BindableObject, so that SQLite and JSON see
    /// only the model's own properties.
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A new object gets a new GUID; loaded objects overwrite it with the stored one.
        /// </summary>
        [PrimaryKey]
        public Guid GUID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Text a picker shows for the item; set by the control, never stored or sent.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string PickerDisplayText { get; set; }

        public BaseModel()
        {
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
