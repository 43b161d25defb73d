/*
 * Builds a fixed-size modal help dialog in code. It has a bold header, a read-only scrolling text
 * box with usage steps and a disclaimer, a link label that opens a fixed web address, and a Close
 * button whose DialogResult ends ShowDialog. Controls sit at absolute coordinates in a 720 by 520
 * window and are added in order at the end of the constructor.
 */
using System.Diagnostics;

namespace Star_Trek_Voyager___Across_The_Unknown_Save_Game_Mover;

public class HelpForm : Form
{
    private const string InspiredByUrl = "https://steamcommunity.com/sharedfiles/filedetails/?id=3668989893";

    public HelpForm()
    {
        Text = "Help";
        Width = 720;
        Height = 520;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;

        var headerLabel = new Label
        {
            AutoSize = false,
            Left = 12,
            Top = 12,
            Width = 680,
            Height = 26,
            Font = new Font("Segoe UI", 11, FontStyle.Bold),
            Text = "How to use this save backup tool"
        };

        // Lines are joined with \r\n because a multiline TextBox breaks lines only on that pair.
        // The example backup name follows the pattern BuildHistoricalBackupFileName produces: the
        // original name, a dot, then yyyyMMdd_HHmmss. A restore therefore only needs that suffix
        // removed. The button names in the text match the labels on the main window.
        var helpText = new TextBox
        {
            Left = 12,
            Top = 45,
            Width = 680,
            Height = 360,
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Vertical,
            Font = new Font("Segoe UI", 9),
            Text =
                "What this app does\r\n" +
                "- Watches your ST: Voyager save folder\r\n" +
                "- Every time the game saves, a backup copy is created\r\n" +
                "- Each backup keeps the original filename and adds a timestamp AFTER .sav\r\n\r\n" +

                "Example:\r\n" +
                "00_GX_STV_SaveGame_0003.sav.20260220_184443\r\n\r\n" +

                "Restoring a backup\r\n" +
                "1) Go to the game main menu\r\n" +
                "2) Choose a backup file\r\n" +
                "3) REMOVE the timestamp so the file ends with .sav again\r\n" +
                "4) Copy back into the save folder\r\n" +
                "5) Overwrite existing files\r\n" +
                "6) Load game\r\n\r\n" +

                "Recommended usage\r\n" +
                "• Press 'Copy Existing Now' before starting\r\n" +
                "• Then press 'Start Watching'\r\n\r\n" +

                "Notes\r\n" +
                "- The game autosaves only at certain events\r\n" +
                "- You may lose progress since last autosave\r\n" +
                "- Consider disabling Steam Cloud if it restores old saves\r\n\r\n" +

    "\r\n" +
    "DISCLAIMER\r\n" +
    "This software is an independent fan-made utility provided solely as a " +
    "convenience tool to automate manual file copying.\r\n\r\n" +

    "Use of this program is entirely at your own discretion and risk. " +
    "The author accepts no responsibility for any data loss, game issues, " +
    "corrupted saves, or unintended outcomes that may occur from its use.\r\n\r\n" +

    "This application is not affiliated with, endorsed by, sponsored by, or approved by:\r\n" +
    "• gamXcite (developer)\r\n" +
    "• Daedalic Entertainment (publisher)\r\n" +
    "• CBS Studios\r\n\r\n" +

    "All trademarks and game content belong to their respective owners."
        };

        // The link text shows the address, but the click handler opens the InspiredByUrl constant
        // rather than reading the text.
        var inspiredByLink = new LinkLabel
        {
            Left = 12,
            Top = 415,
            Width = 680,
            Height = 22,
            Text = $"Inspired by Steam guide: {InspiredByUrl}"
        };
        inspiredByLink.LinkClicked += (s, e) =>
        {
            Process.Start(new ProcessStartInfo { FileName = InspiredByUrl, UseShellExecute = true });
        };

        // The vertical layout has no overlaps: the text box ends at 45 + 360 = 405, the link runs
        // from 415 to 437, and this button starts at 445. Its Left of 592 plus a width of 100 ends
        // at 692, the same right edge as the 12 + 680 controls above.
        var closeButton = new Button
        {
            Text = "Close",
            Width = 100,
            Left = 592,
            Top = 445,
            DialogResult = DialogResult.OK
        };

        Controls.Add(headerLabel);
        Controls.Add(helpText);
        Controls.Add(inspiredByLink);
        Controls.Add(closeButton);
    }
}
