/*
 * Holds nView's general settings for data binding. Each setter ignores a value equal to the
 * current one. Otherwise it stores the value, writes it to Nview only while m_bApply is true, and
 * raises PropertyChanged. FillGeneralDataFromNview loads every setting with m_bApply cleared so
 * that reading does not write back, which lets a caller fill the object first and turn m_bApply on
 * afterwards for live edits. Some settings go through the m_nview instance and others through
 * static Nview members.
 */
using System;
using Interop;
using System.ComponentModel;

using Translated_Resources.Properties;

namespace cyvoRio
{
    public class NViewGeneralData : INotifyPropertyChanged
    {
        private bool _NviewEnabled = true;
        private bool _EdgeSnapEnabled = false;
        private bool _ButtonBarEnabled = false;
        private bool _WindowSpanningPreventionEnabled = false;
        private uint _DialogRepositioning;
        private bool _DialogCentering;
        private bool _PerDesktopGridlinesEnabled;
        private bool _NoOffscreenOpening;
        private bool _SysMenuExtensionsEnabled;
        private bool _WindowTransparentDragEnabled;
        private uint _OpenWindowsOn;
        private uint _PixelAlign;
        private string _StartupProfile=String.Empty;
        private bool _TreatMosaicAsOneDisplay;
        private bool _MosaicEnabled;
        private bool _ModKeysForMaxClick;
        /// <summary>
        /// Created once in the constructor. It is used for the settings Nview exposes as instance
        /// methods.
        /// </summary>
        private Nview m_nview;

        /// <summary>
        /// Public and false by default, so a new object writes nothing to Nview until a caller sets
        /// it.
        /// </summary>
        public bool m_bApply;  // Set to true before applying it to the "registry"

        /// <summary>
        /// Only NviewEnabled is read here. Every other field keeps its initializer or default until
        /// FillGeneralDataFromNview runs.
        /// </summary>
        public NViewGeneralData()
        {
            m_nview = new Nview();
            NviewEnabled = Nview.GetNviewEnabled();
        }

        /// <summary>
        /// The previous m_bApply value is saved and restored. Calling this while live editing is on
        /// therefore does not echo the freshly read values back to Nview, and it leaves editing on
        /// afterwards.
        /// </summary>
        public void FillGeneralDataFromNview()
        {
            bool save = m_bApply;
            m_bApply = false;

            EdgeSnapEnabled = m_nview.GetEdgeSnapEnabled();
            ButtonBarEnabled = m_nview.GetButtonBarEnabled();
            WindowSpanningPreventionEnabled = m_nview.GetWindowSpanningPreventionEnabled();

            PerDesktopGridlinesEnabled = m_nview.GetPerDesktopGridlinesEnabled();

            OpenWindowsOn = m_nview.GetOpenWindowsOn();
            PixelAlign = m_nview.GetPixelAlign();
            DialogRepositioning = Nview.GetDialogRepositioning();
            DialogCentering = Nview.GetCenterDialog();
            NoOffscreenOpening = m_nview.GetNoOffscreenOpening();
            SysMenuExtensionsEnabled = m_nview.GetSysMenuExtensionsEnabled();
            // Assigned raw. The setter's mapping only changes a value that equals the localized
            // None text.
            StartupProfile = Nview.GetStartupProfile();
            WindowTransparentDragEnabled = m_nview.GetWindowTransparentDragEnabled();
            // The stored setting is the inverse: detecting physical monitors as true means
            // TreatMosaicAsOneDisplay is false.
            TreatMosaicAsOneDisplay = !Nview.getDetectPhyMon();
            MosaicEnabled = Nview.isMosaicEnabled();

            ModKeysForMaxClick = Nview.getModKeysForMaxClick();

            m_bApply = save;
        }
        /// <summary>
        /// Never writes to Nview, whatever m_bApply is; it only notifies.
        /// </summary>
        public bool NviewEnabled
        {
            get { return _NviewEnabled; }
            set
            {
                // An equal value returns without notifying, so a binding that pushes the same
                // value back raises no further events.
                if (value != _NviewEnabled)
                {
                    _NviewEnabled = value;
                    OnPropertyChanged("NviewEnabled");
                }
            }
        }
        public bool EdgeSnapEnabled
        {
            get { return _EdgeSnapEnabled; }
            set
            {
                if (value != _EdgeSnapEnabled)
                {
                    _EdgeSnapEnabled = value;
                    if (m_bApply)
                    {
                        m_nview.SetEdgeSnapEnabled(_EdgeSnapEnabled);
                    }
                    OnPropertyChanged("EdgeSnapEnabled");
                }
            }
        }
        public bool ButtonBarEnabled
        {
            get { return _ButtonBarEnabled; }
            set
            {
                if (value != _ButtonBarEnabled)
                {
                    _ButtonBarEnabled = value;
                    if (m_bApply)
                    {
                        m_nview.SetButtonBarEnabled(_ButtonBarEnabled);
                    }
                    OnPropertyChanged("ButtonBarEnabled");
                }
            }
        }
        public bool WindowSpanningPreventionEnabled
        {
            get { return _WindowSpanningPreventionEnabled; }
            set
            {
                if (value != _WindowSpanningPreventionEnabled)
                {
                    _WindowSpanningPreventionEnabled = value;
                    if (m_bApply)
                    {
                        m_nview.SetWindowSpanningPreventionEnabled(_WindowSpanningPreventionEnabled);
                    }
                    OnPropertyChanged("WindowSpanningPreventionEnabled");
                }
            }
        }

        /// <summary>
        /// DialogRepositioningEnabled is derived from this value, so both names are raised on a
        /// change.
        /// </summary>
        public uint DialogRepositioning
        {
            get { return _DialogRepositioning; }
            set
            {
                if (value != _DialogRepositioning)
                {
                    _DialogRepositioning = value;
                    if (m_bApply)
                    {
                        Nview.SetDialogRepositioning(_DialogRepositioning);
                    }
                    OnPropertyChanged("DialogRepositioning");
                    OnPropertyChanged("DialogRepositioningEnabled");
                }
            }
        }
        /// <summary>
        /// True for any mode other than Nview.NVIEW_WS_REPOSITION_NONE. It has no setter and is
        /// refreshed through the notification raised by DialogRepositioning.
        /// </summary>
        public bool DialogRepositioningEnabled
        {
            get
            {
                return (DialogRepositioning != Nview.NVIEW_WS_REPOSITION_NONE);
            }
        }
        public bool DialogCentering
        {
            get { return _DialogCentering; }
            set
            {
                if (value != _DialogCentering)
                {
                    _DialogCentering = value;
                    if (m_bApply)
                    {
                        Nview.SetCenterDialog(_DialogCentering);
                    }
                    OnPropertyChanged("DialogCentering");
                }
            }
        }
        public bool PerDesktopGridlinesEnabled
        {
            get { return _PerDesktopGridlinesEnabled; }
            set
            {
                if (value != _PerDesktopGridlinesEnabled)
                {
                    _PerDesktopGridlinesEnabled = value;
                    if (m_bApply)
                    {
                        m_nview.SetPerDesktopGridlinesEnabled(_PerDesktopGridlinesEnabled);
                    }
                    OnPropertyChanged("PerDesktopGridlinesEnabled");
                }
            }
        }
        public bool NoOffscreenOpening
        {
            get { return _NoOffscreenOpening; }
            set
            {
                if (value != _NoOffscreenOpening)
                {
                    _NoOffscreenOpening = value;
                    if (m_bApply)
                    {
                        m_nview.SetNoOffscreenOpening(_NoOffscreenOpening);
                    }
                    OnPropertyChanged("NoOffscreenOpening");
                }
            }
        }
        public bool SysMenuExtensionsEnabled
        {
            get { return _SysMenuExtensionsEnabled; }
            set
            {
                if (value != _SysMenuExtensionsEnabled)
                {
                    _SysMenuExtensionsEnabled = value;
                    if (m_bApply)
                    {
                        m_nview.SetSysMenuExtensionsEnabled(_SysMenuExtensionsEnabled);
                    }
                    OnPropertyChanged("SysMenuExtensionsEnabled");
                }
            }
        }
        public bool WindowTransparentDragEnabled
        {
            get { return _WindowTransparentDragEnabled; }
            set
            {
                if (value != _WindowTransparentDragEnabled)
                {
                    _WindowTransparentDragEnabled = value;
                    if (m_bApply)
                    {
                        m_nview.SetWindowTransparentDragEnabled(_WindowTransparentDragEnabled);
                    }
                    OnPropertyChanged("WindowTransparentDragEnabled");
                }
            }
        }
        /// <summary>
        /// The localized None entry is stored and applied as an empty string. The equality check
        /// compares the raw value, so choosing that entry while the field is already empty still
        /// writes and notifies again.
        /// </summary>
        public string StartupProfile
        {
            get { return _StartupProfile; }
            set
            {
                if (value != _StartupProfile)
                {
                    _StartupProfile = (intl.None_parentheses == value ? String.Empty : value);
                    if (m_bApply)
                    {
                        Nview.SetStartupProfile(_StartupProfile);
                    }
                    OnPropertyChanged("StartupProfile");
                }
            }
        }
        /// <summary>
        /// The uint mode is passed through unchanged; this class does not check its range.
        /// </summary>
        public uint OpenWindowsOn
        {
            get { return _OpenWindowsOn; }
            set
            {
                if (value != _OpenWindowsOn)
                {
                    _OpenWindowsOn = value;
                    if (m_bApply)
                    {
                        m_nview.SetOpenWindowsOn(_OpenWindowsOn);
                    }
                    OnPropertyChanged("OpenWindowsOn");
                }
            }
        }
        public uint PixelAlign
        {
            get { return _PixelAlign; }
            set
            {
                if (value != _PixelAlign)
                {
                    _PixelAlign = value;
                    if (m_bApply)
                    {
                        m_nview.SetPixelAlign(_PixelAlign);
                    }
                    OnPropertyChanged("PixelAlign");
                }
            }
        }
        public bool TreatMosaicAsOneDisplay
        {
            get { return _TreatMosaicAsOneDisplay; }
            set
            {
                if (value != _TreatMosaicAsOneDisplay)
                {
                    _TreatMosaicAsOneDisplay = value;
                    if (m_bApply)
                    {
                        // Writes the inverse, matching how FillGeneralDataFromNview reads the
                        // setting.
                        Nview.setDetectPhyMon(!_TreatMosaicAsOneDisplay);
                    }
                    OnPropertyChanged("TreatMosaicAsOneDisplay");
                }
            }
        }
        /// <summary>
        /// Like NviewEnabled, the setter never writes back to Nview; it only stores the value and
        /// notifies.
        /// </summary>
        public bool MosaicEnabled
        {
            get { return _MosaicEnabled; }
            set
            {
                if (value != _MosaicEnabled)
                {
                    _MosaicEnabled = value;
                    OnPropertyChanged("MosaicEnabled");
                }
            }
        }
        public bool ModKeysForMaxClick
        {
            get { return _ModKeysForMaxClick; }
            set
            {
                if (value != _ModKeysForMaxClick)
                {
                    _ModKeysForMaxClick = value;
                    if (m_bApply)
                    {
                        Nview.setModKeysForMaxClick(_ModKeysForMaxClick);
                    }
                    OnPropertyChanged("ModKeysForMaxClick");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
