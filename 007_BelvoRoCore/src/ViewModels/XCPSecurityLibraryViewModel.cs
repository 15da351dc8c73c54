namespace BelvoRo.Core.ViewModels
{
    using MotoSim.Core.XCP;
    using System.ComponentModel;

    /// <summary>
    /// Decorator class for XCPSecurityDll without any backing logic.
    /// Used to deliberately induce a reload of the dll library so that it can be modified at
    /// runtime.
    /// </summary>
    public sealed class XCPSecurityLibraryViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The underlying dll library
        /// </summary>
        private XCPSecurityDll mSecurityDll;


        #region [ Properties ]

        /// <summary>
        /// The name of the dll library in this class
        /// </summary>
        public string FileName
        {
            // FileInfo.Name is the file name with its extension and no directory. FilePath below
            // gives the full path.
            get { return mSecurityDll.SecurityFileInfo.Name; }
        }

        /// <summary>
        /// The full path to the dll file in this class
        /// </summary>
        public string FilePath
        {
            get { return mSecurityDll.SecurityFileInfo.FullName; }
        }

        /// <summary>
        /// The underlying dll library
        /// </summary>
        public XCPSecurityDll SecurityDll
        {
            // Exposes the wrapped instance itself, so callers can reach members this class does
            // not surface.
            get { return mSecurityDll; }
        }

        /// <summary>
        /// <para>Flag indicating whether security mode files in this library supports a password-based security level (e.g. XCP API method)</para>
        /// <para>If this is set, then certain other security levels like seed-key and protectionResource cannot be set.</para>
        /// </summary>
        public bool SupportsPasswordBasedSecurity
        {
            // Each capability flag is read from the library on every get, so values always come
            // from the wrapped instance and nothing is cached here.
            get { return mSecurityDll.SupportsPasswordBasedSecurity; }
        }

        /// <summary>
        /// <para>Flag indicating whether security mode files in this library supports a seed-key-based security level (e.g. XCP API method)</para>
        /// <para>If this is set, then certain other security levels like pwd and protectionResource cannot be set.</para>
        /// </summary>
        public bool SupportsSeedKeySecurity
        {
            get { return mSecurityDll.SupportsSeedKeySecurity; }
        }

        /// <summary>
        /// Flag indicating whether Calibration Paging is supported in this security library
        /// </summary>
        public bool SupportsCalPag
        {
            get { return mSecurityDll.SupportsCalPag; }
        }

        /// <summary>
        /// Flag indicating whether Data Acquisition (logging and DAQ) are supported
        /// </summary>
        public bool SupportsDaq
        {
            get { return mSecurityDll.SupportsDaq; }
        }

        /// <summary>
        /// Flag indicating whether Flashing are supported
        /// </summary>
        public bool SupportsPgm
        {
            get { return mSecurityDll.SupportsPgm; }
        }

        /// <summary>
        /// Flag indicating whether Stim are supported
        /// </summary>
        public bool SupportsStim
        {
            get { return mSecurityDll.SupportsStim; }
        }

        /// <summary>
        /// The maximum byte size of a password (executed on password-based security level XCP API method for ECUs)
        /// This will be the actual password sent to the MCU for authentication.
        /// </summary>
        public int MaxPasswordSize
        {
            // Read through from the library, with no bounds applied by this class.
            get { return mSecurityDll.MaxPasswordSize; }
        }

        #endregion



        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="securityDll">Security dll</param>
        public XCPSecurityLibraryViewModel(XCPSecurityDll securityDll)
        {
            // securityDll must not be null, because every property getter dereferences it.
            mSecurityDll = securityDll;
        }
        


        #region INotifyPropertyChanged Implementation
        /// <summary>
        /// Event that is fired when properties in this class change
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Updates the view that a property changed
        /// </summary>
        /// <param name="propertyName">Name of the property which changed</param>
        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
