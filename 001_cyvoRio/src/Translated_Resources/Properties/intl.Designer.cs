namespace Translated_Resources.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The program's string table (intl.resx), one static property per string.
    /// </summary>
    public class intl
    {
        private static ResourceManager resourceMan;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Translated_Resources.Properties.intl", typeof(intl).Assembly);
                }
                return resourceMan;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string Alt_plus
        {
            get { return ResourceManager.GetString("Alt_plus", Culture); }
        }

        public static string App_state_minimized
        {
            get { return ResourceManager.GetString("App_state_minimized", Culture); }
        }

        public static string Auto_Save
        {
            get { return ResourceManager.GetString("Auto_Save", Culture); }
        }

        public static string Control_plus
        {
            get { return ResourceManager.GetString("Control_plus", Culture); }
        }

        public static string Delete_all_gridlines
        {
            get { return ResourceManager.GetString("Delete_all_gridlines", Culture); }
        }

        public static string Delete_all_gridlines_on_selected_desktop
        {
            get { return ResourceManager.GetString("Delete_all_gridlines_on_selected_desktop", Culture); }
        }

        public static string Delete_all_gridlines_on_selected_display
        {
            get { return ResourceManager.GetString("Delete_all_gridlines_on_selected_display", Culture); }
        }

        public static string Delete_selected_gridline
        {
            get { return ResourceManager.GetString("Delete_selected_gridline", Culture); }
        }

        public static string Desktop_Manager
        {
            get { return ResourceManager.GetString("Desktop_Manager", Culture); }
        }

        public static string Disabling_nview
        {
            get { return ResourceManager.GetString("Disabling_nview", Culture); }
        }

        public static string Dm_Api_Lib_32
        {
            get { return ResourceManager.GetString("Dm_Api_Lib_32", Culture); }
        }

        public static string Dm_Api_Lib_64
        {
            get { return ResourceManager.GetString("Dm_Api_Lib_64", Culture); }
        }

        public static string Dm_cpl_next
        {
            get { return ResourceManager.GetString("Dm_cpl_next", Culture); }
        }

        public static string Dm_Hook_Lib_32
        {
            get { return ResourceManager.GetString("Dm_Hook_Lib_32", Culture); }
        }

        public static string Dm_Hook_Lib_64
        {
            get { return ResourceManager.GetString("Dm_Hook_Lib_64", Culture); }
        }

        public static string Dm_Host_32
        {
            get { return ResourceManager.GetString("Dm_Host_32", Culture); }
        }

        public static string Dm_Host_64
        {
            get { return ResourceManager.GetString("Dm_Host_64", Culture); }
        }

        public static string Dm_setup_wiz
        {
            get { return ResourceManager.GetString("Dm_setup_wiz", Culture); }
        }

        public static string Enabling_nview
        {
            get { return ResourceManager.GetString("Enabling_nview", Culture); }
        }

        public static string Gridline_editor
        {
            get { return ResourceManager.GetString("Gridline_editor", Culture); }
        }

        public static string HelpDialog_Body_Final
        {
            get { return ResourceManager.GetString("HelpDialog_Body_Final", Culture); }
        }

        public static string HelpDialog_Body_Grids
        {
            get { return ResourceManager.GetString("HelpDialog_Body_Grids", Culture); }
        }

        public static string HelpDialog_Body_Profiles
        {
            get { return ResourceManager.GetString("HelpDialog_Body_Profiles", Culture); }
        }

        public static string HelpDialog_Body_Welcome
        {
            get { return ResourceManager.GetString("HelpDialog_Body_Welcome", Culture); }
        }

        public static string HelpDialog_Body_WinHK
        {
            get { return ResourceManager.GetString("HelpDialog_Body_WinHK", Culture); }
        }

        public static string HelpDialog_Headline_Final
        {
            get { return ResourceManager.GetString("HelpDialog_Headline_Final", Culture); }
        }

        public static string HelpDialog_Headline_Grids
        {
            get { return ResourceManager.GetString("HelpDialog_Headline_Grids", Culture); }
        }

        public static string HelpDialog_Headline_Profiles
        {
            get { return ResourceManager.GetString("HelpDialog_Headline_Profiles", Culture); }
        }

        public static string HelpDialog_Headline_Welcome
        {
            get { return ResourceManager.GetString("HelpDialog_Headline_Welcome", Culture); }
        }

        public static string HelpDialog_Headline_WinHK
        {
            get { return ResourceManager.GetString("HelpDialog_Headline_WinHK", Culture); }
        }

        public static string HK_ClickToAssignKeystroke
        {
            get { return ResourceManager.GetString("HK_ClickToAssignKeystroke", Culture); }
        }

        public static string HK_Err1
        {
            get { return ResourceManager.GetString("HK_Err1", Culture); }
        }

        public static string HK_Err_InvalidBin
        {
            get { return ResourceManager.GetString("HK_Err_InvalidBin", Culture); }
        }

        public static string HK_err_workspace_rest
        {
            get { return ResourceManager.GetString("HK_err_workspace_rest", Culture); }
        }

        public static string HK_Error
        {
            get { return ResourceManager.GetString("HK_Error", Culture); }
        }

        public static string HK_Warn1
        {
            get { return ResourceManager.GetString("HK_Warn1", Culture); }
        }

        public static string HK_Warn2
        {
            get { return ResourceManager.GetString("HK_Warn2", Culture); }
        }

        public static string Load_profile_properties
        {
            get { return ResourceManager.GetString("Load_profile_properties", Culture); }
        }

        public static string Max_grid_count_exceeded
        {
            get { return ResourceManager.GetString("Max_grid_count_exceeded", Culture); }
        }

        public static string None_parentheses
        {
            get { return ResourceManager.GetString("None_parentheses", Culture); }
        }

        public static string Not_found
        {
            get { return ResourceManager.GetString("Not_found", Culture); }
        }

        public static string Profile_load_err
        {
            get { return ResourceManager.GetString("Profile_load_err", Culture); }
        }

        public static string Profile_load_err_format
        {
            get { return ResourceManager.GetString("Profile_load_err_format", Culture); }
        }

        public static string Profile_load_err_no_file
        {
            get { return ResourceManager.GetString("Profile_load_err_no_file", Culture); }
        }

        public static string Shell_Lib
        {
            get { return ResourceManager.GetString("Shell_Lib", Culture); }
        }

        public static string Shift_plus
        {
            get { return ResourceManager.GetString("Shift_plus", Culture); }
        }

        public static string Version
        {
            get { return ResourceManager.GetString("Version", Culture); }
        }

        public static string Win_plus
        {
            get { return ResourceManager.GetString("Win_plus", Culture); }
        }

        public static string Window_Manager
        {
            get { return ResourceManager.GetString("Window_Manager", Culture); }
        }

        public static string ZZ_Min_grid_height_violation
        {
            get { return ResourceManager.GetString("ZZ_Min_grid_height_violation", Culture); }
        }

        public static string ZZ_Min_grid_width_violation
        {
            get { return ResourceManager.GetString("ZZ_Min_grid_width_violation", Culture); }
        }

        public static string ZZ_Miscellaneous
        {
            get { return ResourceManager.GetString("ZZ_Miscellaneous", Culture); }
        }

        public static string ZZZ_View_As_Percentage
        {
            get { return ResourceManager.GetString("ZZZ_View_As_Percentage", Culture); }
        }
    }
}
