/*
 * Starts the WinForms app on an STA thread and runs the save-mover window until it closes.
 */
namespace Star_Trek_Voyager___Across_The_Unknown_Save_Game_Mover;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        ApplicationConfiguration.Initialize();
        Application.Run(new SaveGameMoverForm());
    }
}
