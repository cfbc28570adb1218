namespace JalteTo.Mobile.Core.Helpers
{
    /// <summary>
    ///  Enumerations are automatically translated into database tables 
    ///  with entries, on table creation.
    /// </summary>
    public static class CoreEnumerations
    {
        /// <summary>
        /// Enums whose values start at 1 have no member for 0, so an unset field of such a type
        /// holds 0, which matches no name.
        /// </summary>
        public enum DistanceUnit
        {
            Kilometer = 1,
            Meter = 2,
            Mile = 3
        }

        public enum ExceptionLogLocation
        {
            WebAPI = 1
        }

        /// <summary>
        /// Default is 0, so a new or unassigned field of this type reads as Default.
        /// </summary>
        public enum InterventionSignatureType
        { 
            Default = 0,
            Customer = 1,
            Technician = 2
        }
        /// <summary>
        ///     A user can interact with a push message, and that is
        ///     is represented by an action or button.  These are the supported
        ///     interactions.  
        /// </summary>
        public enum PushDemoAction
        {
            /// <summary>
            /// No explicit values, so ActionA is 0 and ActionB is 1, following declaration order.
            /// </summary>
            ActionA,
            ActionB
        }

        /// <summary>
        ///  SQL Server can be quite harsh about ID fields, to
        ///  help make things work smoothly, 
        ///  and in-step with the backend database fpr synchronization flexibility,
        ///  it's best to make the references ID fields to lookup tables AND generic, instead of assuming referenced by name.
        ///  This ensures the front-end is always able to look-up values, and is in-step with the backend, 
        ///  was well as supporting other languages.
        /// </summary>
        public enum ReasonType
        {    
            Delivery = 1,
            DeliveryDetail = 2,
            Intervention = 3
        }

        public enum SystemApplication
        {
            Web_BackEnd = 1,          
            Web_FronEnt = 2,
            Web_Admin = 3,
            Mobile_FieldServices = 4,
            Mobile_Consumer = 5
        }

        public enum SystemBECategory
        {
            Organization = 1,
            Individual = 2
        }

        public enum SystemCalendarEventType
        {
            Intervention = 1,
            Delivery = 2
        }

        public enum SystemControlType
        {
            /// <summary>
            /// Signature and Picture are 9 and 10 here but 1 and 2 in SystemDocumentType, so
            /// convert between the two by name, not by casting the number.
            /// </summary>
            Default = 0,
            TextBox = 1,
            NumericBox = 2,
            CheckBox = 3,
            DatePicker = 4,
            TimePicker = 5,
            ComboBox = 6,
            LookUp = 7,
            DetailGrid = 8,
            Signature = 9,
            Picture = 10,
            Group = 11,
        }

        /// <summary>
        /// Starts at 1, unlike SystemControlType, so 0 is not a valid data type.
        /// </summary>
        public enum SystemDataType
        {
            Text = 1,
            Integer = 2,
            Numeric = 3,
            Boolean = 4,
            DateTime = 5,
            Date = 6,
            Table = 7
        }

        public enum SystemDeliveryType
        {
            Home_Delivery = 1,
            Click_Collect = 2
        }

        public enum SystemDocumentType
        {
            Default = 0,
            Signature = 1,
            Picture = 2,
            File = 3
        }

        /// <summary>
        ///  What is the means of providence for goods 
        ///  being provided to delivery customers.
        /// </summary>
        public enum SystemProofOfDeliveryType
        {
            Default = 0,
            Signature = 1,
            QrCodeScan = 2,
            Picture = 3,
            ContactlessSignature = 4
        }

        public enum SystemSignatureType
        {
            Default = 0,
            Intervention = 1,
            Delivery = 2
        }

        public enum SystemUserSessionStatus
        {
            Login = 1,
            Logout = 2,
            Timeout = 3
        }

        /// <summary>
        ///     The basic ticket status definitions, shared across both
        ///     Deliveries and Interventions.
        /// </summary>
        public enum TicketStatus
        {
            /// <summary>
            /// Values are not in workflow order: InProgress is 8, after Completed at 3. Compare
            /// statuses for equality, not with &lt; or &gt;.
            /// </summary>
            Ordered = 1,            // Ready for Activity
            Planned = 2,            // Not used for DEL      Ready for Mobile (Available for technician scheduling,)
            Completed = 3,          // Returned to server
            Unsuccessful = 4,       // (INT Only) Could not be completed, but can be retried
            Failed = 5,             // (DEL Only) Delivery failed, but must not be retried.
            AwaitingSignature = 6,  // Regardless of the type, a signature is required.  Expects timer closure.
            Cancelled = 7,           // Cancelled by Mobile
            InProgress = 8
        }
    }
}
