/*
 * Tests that NViewGeneralData option setters reach the engine only while m_bApply is true, checked
 * by loading a fresh copy each time. The assembly attribute turns off parallel test runs, since
 * every test in this assembly reads and writes the same engine state.
 */
using cyvoRio;
using Interop;
using Translated_Resources.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace cyvoRio.Tests
{
    public class OptionsTests
    {
        private static NViewGeneralData Load()
        {
            // A new object filled from the engine shows what is stored now, not what an earlier
            // object set.
            NViewGeneralData data = new NViewGeneralData();
            data.FillGeneralDataFromNview();
            return data;
        }

        [Fact]
        public void ChangedOptionReachesTheEngineOnlyWhileApplying()
        {
            NViewGeneralData data = Load();
            data.m_bApply = true;
            data.EdgeSnapEnabled = true;
            data.PixelAlign = 2;
            Assert.True(Load().EdgeSnapEnabled);
            Assert.Equal(2u, Load().PixelAlign);

            data.m_bApply = false;
            // With m_bApply false the change stays local, so a reload still reports true.
            data.EdgeSnapEnabled = false;
            Assert.True(Load().EdgeSnapEnabled);

            data.m_bApply = true;
            // Setting true then false stores false. PixelAlign goes back to 0.
            data.EdgeSnapEnabled = true;
            data.EdgeSnapEnabled = false;
            data.PixelAlign = 0;
            Assert.False(Load().EdgeSnapEnabled);
        }

        [Fact]
        public void MosaicAsOneDisplayIsStoredAsNoPhysicalMonitorDetection()
        {
            NViewGeneralData data = Load();
            data.m_bApply = true;
            data.TreatMosaicAsOneDisplay = !data.TreatMosaicAsOneDisplay;
            // The engine keeps the opposite flag: treating a mosaic as one display means not
            // detecting physical monitors.
            Assert.Equal(!data.TreatMosaicAsOneDisplay, Nview.getDetectPhyMon());
            Assert.Equal(data.TreatMosaicAsOneDisplay, Load().TreatMosaicAsOneDisplay);
            // Flips the option back to its starting value.
            data.TreatMosaicAsOneDisplay = !data.TreatMosaicAsOneDisplay;
        }

        [Fact]
        public void NoneAsStartupProfileIsStoredEmpty()
        {
            NViewGeneralData data = Load();
            data.m_bApply = true;
            data.StartupProfile = "Options startup";
            Assert.Equal("Options startup", Load().StartupProfile);

            data.StartupProfile = intl.None_parentheses;
            // The None text is stored and read back as an empty string.
            Assert.Equal("", data.StartupProfile);
            Assert.Equal("", Load().StartupProfile);
        }
    }
}
