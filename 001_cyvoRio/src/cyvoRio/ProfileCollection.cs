/*
 * Lists the saved nView profiles for the UI and forwards delete, load, save and per-app operations
 * to Nview by profile name. The constructor puts an Auto Save entry first only when nView is
 * disabled, then adds one entry per name from Nview.getProfileNames in the order returned. Each
 * lookup by name uses Single, with the same rule as in DeleteProfile.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Interop;
using System.ComponentModel;
using Translated_Resources.Properties;
namespace cyvoRio
{
    public class ProfileCollection : INotifyPropertyChanged
    {
        private NViewProfileData _AutoSaveProfile;

        public ObservableCollection<NViewProfileData> Collection { get; set; }
        /// <summary>
        /// Created on first read with the localized Auto Save name. The constructor's
        /// Collection.Add and later reads share this one instance until the setter replaces it.
        /// </summary>
        public NViewProfileData AutoSaveProfile
        {
            get
            {
                if (_AutoSaveProfile == null)
                {
                    _AutoSaveProfile = new NViewProfileData();
                    _AutoSaveProfile.ProfileName = intl.Auto_Save;
                }
                return _AutoSaveProfile;
            }
            set {
                _AutoSaveProfile = value;
            }
        }
        public ProfileCollection()
        {
            Collection = new ObservableCollection<NViewProfileData>();
            if (!Nview.GetNviewEnabled())
            {
                Collection.Add(AutoSaveProfile);
            }
            ProfileNameList profileNames = Nview.getProfileNames();
            for (int i = 0; i < profileNames.Count(); i++)
            {
                NViewProfileData item = new NViewProfileData();
                item.ProfileName = profileNames[i];
                Collection.Add(item);
            }
        }
        public void DeleteProfile(string profileName)
        {
            // Single throws if no entry, or more than one, has this name. The entry leaves
            // Collection after the backend delete.
            NViewProfileData obj = Collection.Single(x => x.ProfileName == profileName);
            if (obj != null)
            {
                Nview.DeleteProfile(profileName);
                Collection.Remove(obj);
            }
        }
        /// <summary>
        /// Picking the Auto Save entry turns nView back on instead of loading a saved profile. That
        /// entry is in Collection only when nView was disabled at construction; otherwise Single
        /// throws for that name.
        /// </summary>
        public void LoadProfile(string profileName,bool loadCoreSettings,bool loadApps)
        {
            NViewProfileData obj = Collection.Single(x => x.ProfileName == profileName);
            if (obj != null)
            {
                if (profileName == intl.Auto_Save)
                {
                    Nview.SetNviewEnabled(true);
                }
                else
                {
                    Nview.LoadProfile(profileName);
                }
            }
        }
        /// <summary>
        /// Passes straight to Nview. Collection is not updated, so a newly saved name appears only
        /// in a ProfileCollection built afterwards.
        /// </summary>
        public void SaveCurrentProfile(string targetProfileName, bool saveCoreSettings, bool saveApps, bool saveGrids,bool minimizeExistingApps)
        {
            Nview.SaveProfile(targetProfileName,saveCoreSettings,saveApps,saveGrids,minimizeExistingApps);
        }
        /// <summary>
        /// This method and LoadProfileApp hand the per-app work to the matching NViewProfileData
        /// entry.
        /// </summary>
        public void UpdateProfileData(string profileName,string ExclusiveAppName,string AppParameters)
        {
            NViewProfileData obj = Collection.Single(x => x.ProfileName == profileName);
            if (obj!= null)
            {
                obj.UpdateProfileData(ExclusiveAppName, AppParameters);
            }
        }
        public void LoadProfileApp(string profileName, string ExclusiveAppName)
        {
            NViewProfileData obj = Collection.Single(x => x.ProfileName == profileName);
            if (obj != null)
            {
                obj.LoadProfileApp(ExclusiveAppName);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
