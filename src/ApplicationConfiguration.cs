/*
 * Applies visual styles and GDI-based text rendering; it must run before any window is created.
 */
namespace Star_Trek_Voyager___Across_The_Unknown_Save_Game_Mover;

internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
