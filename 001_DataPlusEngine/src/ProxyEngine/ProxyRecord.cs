/*
 * Holds one proxy definition, with its name, location, port, credentials, rotation and retry
 * settings, and raises change notifications for its bindable properties. Name and port pass
 * through ProxyRecordHelper on every path that sets them. Changing the name or location also
 * notifies IsValid and DisplayName, and changing the port also notifies DisplayName.
 * ProxyRecordCollection manages Owner and Ordinal: it attaches a record when the record is
 * inserted or loaded and numbers it by position.
 */
using DataPlus.Engine.ProxyEngine.Helper;

using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WEB.ProxyManager.Constant;
using WelmeLio.Core.WEB.ProxyManager.Interface;

using System.Text;
using System.Xml.Serialization;

namespace DataPlus.Engine.ProxyEngine
{
    public class ProxyRecord : NotificationObject, IProxyRecord
    {
        #region Properties

        private ProxyRecordCollection _owner;

        private string _strName;

        private string _proxyLocation;

        private int _proxyPort;

        private bool _bypassLocal;

        private string _userName;

        private string _userPassword;

        private RotationType _rotationType;

        private int _rotationValue;

        private int _retryCount;

        /// <summary>
        /// -1 marks a record that is not placed in a collection; SetOwner resets it to -1, and the
        /// owning collection assigns the real position.
        /// </summary>
        private int _nOrdinal = -1;

        #endregion Properties

        #region Construction

        private ProxyRecord()
        {
        }

        public ProxyRecord(string strName)
        {
            _strName = ProxyRecordHelper.CleanName(strName, true);
            // The name is trimmed here, and every other field starts from the defaults set in
            // Reset.
            Reset();
        }

        /// <summary>
        /// Copies every setting from proxyCopy, including its ordinal, and then replaces the name.
        /// </summary>
        internal ProxyRecord(string strName, ProxyRecord proxyCopy) : this(proxyCopy)
        {
            _strName = ProxyRecordHelper.CleanName(strName, true);
        }

        /// <summary>
        /// The owner is not copied, so the new record stays detached until a collection inserts it.
        /// The name is cleaned again and the port clamped, whatever values the source held.
        /// </summary>
        internal ProxyRecord(ProxyRecord proxyCopy)
        {
            _strName = ProxyRecordHelper.CleanName(proxyCopy._strName, true);
            _proxyLocation = proxyCopy._proxyLocation;
            _proxyPort = ProxyRecordHelper.CleanPort(proxyCopy._proxyPort);
            _bypassLocal = proxyCopy._bypassLocal;
            _userName = proxyCopy._userName;
            _userPassword = proxyCopy._userPassword;
            _rotationType = proxyCopy._rotationType;
            _rotationValue = proxyCopy._rotationValue;
            _retryCount = proxyCopy._retryCount;
            _nOrdinal = proxyCopy._nOrdinal;
        }

        #endregion Construction

        #region Properties

        internal ProxyRecordCollection Owner
        {
            get => _owner;
        }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        /// <value>The Name.</value>
        public string Name
        {
            get => _strName;
            set
            {
                // Unlike the constructors, the setter does not trim, so leading and trailing
                // spaces survive; it only collapses whitespace runs and caps the length.
                value = ProxyRecordHelper.CleanName(value, false);

                if (SetAndNotify(ref _strName, value, "Name"))
                {
                    RaisePropertyChanged("IsValid");
                    RaisePropertyChanged("DisplayName");
                }
            }
        }

        /// <summary>
        /// Gets the display Name.
        /// </summary>
        /// <value>The display Name.</value>
        [XmlIgnore]
        public string DisplayName
        {
            get => _MakeDisplayName();
        }

        public string Location
        {
            get => _proxyLocation;
            set
            {
                if (SetAndNotify(ref _proxyLocation, value, "Location"))
                {
                    RaisePropertyChanged("IsValid");
                    RaisePropertyChanged("DisplayName");
                }
            }
        }

        public int Port
        {
            get => _proxyPort;
            set
            {
                // Out-of-range ports are clamped, so setting 0 stores 1 and setting 70000 stores
                // 65535.
                value = ProxyRecordHelper.CleanPort(value);

                if (SetAndNotify(ref _proxyPort, value, "Port"))
                {
                    RaisePropertyChanged("DisplayName");
                }
            }
        }

        public bool BypassLocal
        {
            get => _bypassLocal;
            set => SetAndNotify(ref _bypassLocal, value, "BypassLocal");
        }

        public string UserName
        {
            get => _userName;
            set => SetAndNotify(ref _userName, value, "UserName");
        }

        public string Password
        {
            get => _userPassword;
            set => SetAndNotify(ref _userPassword, value, "Password");
        }

        public RotationType RotationBasis
        {
            get => _rotationType;
            set => SetAndNotify(ref _rotationType, value, "RotationBasis");
        }

        public int RotationValue
        {
            get => _rotationValue;
            set => SetAndNotify(ref _rotationValue, value, "RotationValue");
        }

        public int RetryCount
        {
            get => _retryCount;
            set => SetAndNotify(ref _retryCount, value, "RetryCount");
        }

        [XmlIgnore]
        public int Ordinal
        {
            get => _nOrdinal;
            // Only the owning collection sets this, writing the record's current index into it.
            internal set => _nOrdinal = value;
        }

        [XmlIgnore]
        public InvertableBool IsValid
        {
            get
            {
                // A record is valid only when its location is non-empty; the name, port and
                // credentials are not checked.
                if (string.IsNullOrEmpty(_proxyLocation))
                {
                    return false;
                }

                return true;
            }
        }

        #endregion Properties


        #region Events


        #endregion Events

        #region Methods


        public ProxyRecord Clone()
        {
            return new ProxyRecord(this);
        }

        /// <summary>
        /// Restores the defaults for every setting except the name, owner and ordinal, and raises
        /// no change notifications.
        /// </summary>
        public void Reset()
        {
            _proxyLocation = string.Empty;
            _proxyPort = 8080;
            _bypassLocal = true;
            _userName = string.Empty;
            _userPassword = string.Empty;
            _rotationType = RotationType.None;
            _rotationValue = 0;
            _retryCount = 0;
        }

        /// <summary>
        /// Copies settings like the copy constructor, but keeps this record's owner and ordinal and
        /// raises no change notifications, so bound views are not told about the new values.
        /// </summary>
        public void UpdateFrom(ProxyRecord proxyCopy)
        {
            _strName = ProxyRecordHelper.CleanName(proxyCopy._strName, true);
            _proxyLocation = proxyCopy._proxyLocation;
            _proxyPort = ProxyRecordHelper.CleanPort(proxyCopy._proxyPort);
            _bypassLocal = proxyCopy._bypassLocal;
            _userName = proxyCopy._userName;
            _userPassword = proxyCopy._userPassword;
            _rotationType = proxyCopy._rotationType;
            _rotationValue = proxyCopy._rotationValue;
            _retryCount = proxyCopy._retryCount;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Sets the owner.
        /// </summary>
        /// <param name="value">The value.</param>
        internal void SetOwner(ProxyRecordCollection value)
        {
            // Ordinal is cleared only when the owner actually changes; attaching again to the same
            // collection keeps it.
            if (!Equals(_owner, value))
            {
                _owner = value;
                _nOrdinal = -1;
            }
        }

        /// <summary>
        /// Builds "Name [location:port]", for example "Office [host:8080]". Without a name the
        /// brackets are dropped, and an empty location shows as "Missing", giving "Missing:8080".
        /// </summary>
        private string _MakeDisplayName()
        {
            StringBuilder sbName = new StringBuilder();

            if (!string.IsNullOrEmpty(_strName))
            {
                sbName.Append(_strName);
                sbName.Append(" [");
            }

            if (string.IsNullOrEmpty(_proxyLocation))
            {
                sbName.Append("Missing");
            }
            else
            {
                sbName.Append(_proxyLocation);
            }

            sbName.Append(":");
            sbName.Append(_proxyPort);

            if (!string.IsNullOrEmpty(_strName))
            {
                sbName.Append("]");
            }

            return sbName.ToString();
        }

        #endregion Methods
    }
}
