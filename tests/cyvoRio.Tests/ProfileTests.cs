using System;
using System.Linq;
using cyvoRio;
using Interop;
using Translated_Resources.Properties;
using Xunit;

namespace cyvoRio.Tests
{
    public class ProfileTests
    {
        private static bool Lists(ProfileCollection profiles, string name)
        {
            return profiles.Collection.Any(p => p.ProfileName == name);
        }

        [Fact]
        public void SavedProfileIsListedLoadedAndDeleted()
        {
            NViewGeneralData options = new NViewGeneralData();
            options.FillGeneralDataFromNview();
            options.m_bApply = true;
            options.WindowTransparentDragEnabled = true;

            new ProfileCollection().SaveCurrentProfile("Profile round trip", true, true, true, false);
            ProfileCollection profiles = new ProfileCollection();
            Assert.True(Lists(profiles, "Profile round trip"));

            options.WindowTransparentDragEnabled = false;
            profiles.LoadProfile("Profile round trip", true, true);
            NViewGeneralData loaded = new NViewGeneralData();
            loaded.FillGeneralDataFromNview();
            Assert.True(loaded.WindowTransparentDragEnabled);

            profiles.DeleteProfile("Profile round trip");
            Assert.False(Lists(profiles, "Profile round trip"));
            Assert.False(Lists(new ProfileCollection(), "Profile round trip"));
            options.FillGeneralDataFromNview();
            options.WindowTransparentDragEnabled = false;
        }

        [Fact]
        public void AutoSaveIsListedOnlyWhileOffAndLoadingItSwitchesOn()
        {
            Assert.True(Nview.GetNviewEnabled());
            Assert.False(Lists(new ProfileCollection(), intl.Auto_Save));

            Nview.SetNviewEnabled(false);
            ProfileCollection profiles = new ProfileCollection();
            Assert.Equal(intl.Auto_Save, profiles.Collection[0].ProfileName);

            profiles.LoadProfile(intl.Auto_Save, true, true);
            Assert.True(Nview.GetNviewEnabled());
        }

        [Fact]
        public void UnknownProfileNameThrows()
        {
            ProfileCollection profiles = new ProfileCollection();
            Assert.Throws<InvalidOperationException>(() => profiles.LoadProfile("No such profile", true, true));
            Assert.Throws<InvalidOperationException>(() => profiles.DeleteProfile("No such profile"));
        }
    }
}
