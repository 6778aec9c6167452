using Interop;

namespace cyvoRio
{
    public class NViewProfileData
    {
        public string ProfileName { get; set; }

        public void UpdateProfileData(string ExclusiveAppName, string AppParameters)
        {
            // "#DELETE#" as the parameters removes the app from the profile.
            Nview.updateProfileApp(ProfileName, ExclusiveAppName, AppParameters);
        }
        public void LoadProfileApp(string ExclusiveAppName)
        {
            Nview.loadProfileApp(ProfileName, ExclusiveAppName);
        }
    }
}
