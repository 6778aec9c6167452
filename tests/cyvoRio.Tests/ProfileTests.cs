/*
 * Round-trips profiles through ProfileCollection against the live engine. Covered cases are
 * saving, listing, loading and deleting, bringing back a removed desktop with its grids, the
 * auto-save entry, and unknown names. A new ProfileCollection is built whenever the current list
 * is needed. Each test resets the options, desktops or enabled state it changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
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
            // Looks only at the collection's own list, which is read when the collection is built.
            return profiles.Collection.Any(p => p.ProfileName == name);
        }

        [Fact]
        public void SavedProfileIsListedLoadedAndDeleted()
        {
            NViewGeneralData options = new NViewGeneralData();
            options.FillGeneralDataFromNview();
            options.m_bApply = true;
            options.WindowTransparentDragEnabled = true;

            // The option is true at save time and set false afterwards. Reading true after load
            // shows that loading restores general options.
            new ProfileCollection().SaveCurrentProfile("Profile round trip", true, true, true, false);
            ProfileCollection profiles = new ProfileCollection();
            Assert.True(Lists(profiles, "Profile round trip"));

            options.WindowTransparentDragEnabled = false;
            profiles.LoadProfile("Profile round trip", true, true);
            NViewGeneralData loaded = new NViewGeneralData();
            loaded.FillGeneralDataFromNview();
            Assert.True(loaded.WindowTransparentDragEnabled);

            profiles.DeleteProfile("Profile round trip");
            // Deleting updates the existing collection and the engine, as a newly built collection
            // no longer lists it.
            Assert.False(Lists(profiles, "Profile round trip"));
            Assert.False(Lists(new ProfileCollection(), "Profile round trip"));
            // Reloads before resetting so the setter writes from current engine values.
            options.FillGeneralDataFromNview();
            options.WindowTransparentDragEnabled = false;
        }

        [Fact]
        public void LoadingBringsBackARemovedDesktopWithItsGrids()
        {
            NViewGeneralData options = new NViewGeneralData();
            options.FillGeneralDataFromNview();
            options.m_bApply = true;
            options.PerDesktopGridlinesEnabled = true;
            DesktopData.addDesktop();
            // The desktop just added is taken to be the last one reported.
            DesktopData added = Nview.getDesktopData().Last();
            Nview.SetGrids(added.m_hDesktop, 0, new List<Rect> { new Rect(0, 0, 960, 1080), new Rect(960, 0, 960, 1080) });
            ProfileCollection profiles = new ProfileCollection();
            profiles.SaveCurrentProfile("Profile desktops", true, true, true, false);
            // The desktop is removed after saving, so only the profile can bring it back.
            DesktopData.removeDesktop(added.m_hDesktop);

            profiles = new ProfileCollection();
            profiles.LoadProfile("Profile desktops", true, true);
            // Matched by name, since the restored desktop may get a new handle. Single throws if
            // none or more than one match.
            DesktopData restored = Nview.getDesktopData().Single(d => d.strDesktopName == added.strDesktopName);
            // The first display of the restored desktop should have the two saved grid cells.
            Assert.Equal(2, restored.m_DisplayDataList[0].m_GridData.Count);

            DesktopData.removeDesktop(restored.m_hDesktop);
            profiles.DeleteProfile("Profile desktops");
            options.PerDesktopGridlinesEnabled = false;
        }

        [Fact]
        public void AutoSaveIsListedOnlyWhileOffAndLoadingItSwitchesOn()
        {
            // Keeps the starting state so it can be put back at the end.
            bool wasEnabled = Nview.GetNviewEnabled();
            Nview.SetNviewEnabled(true);
            Assert.False(Lists(new ProfileCollection(), intl.Auto_Save));

            Nview.SetNviewEnabled(false);
            ProfileCollection profiles = new ProfileCollection();
            // While the feature is off, the auto-save entry is listed first.
            Assert.Equal(intl.Auto_Save, profiles.Collection[0].ProfileName);

            profiles.LoadProfile(intl.Auto_Save, true, true);
            // Loading the auto-save profile switches the feature back on.
            Assert.True(Nview.GetNviewEnabled());
            Nview.SetNviewEnabled(wasEnabled);
        }

        [Fact]
        public void UnknownProfileNameThrows()
        {
            ProfileCollection profiles = new ProfileCollection();
            // Loading and deleting an unlisted name both throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => profiles.LoadProfile("No such profile", true, true));
            Assert.Throws<InvalidOperationException>(() => profiles.DeleteProfile("No such profile"));
        }
    }
}
