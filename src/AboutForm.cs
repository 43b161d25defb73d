/*
 * Builds a fixed-size About dialog in code. It has a title and a subtitle label, a text block with
 * the assembly version and the current year, a link label that opens its own text through the
 * shell, and an OK button. Every control is placed at absolute coordinates inside a 440 by 300
 * window and added to the form at the end of the constructor. The dialog is meant to be shown with
 * ShowDialog, which the OK button's DialogResult closes.
 */
using System.Diagnostics;
using System.Reflection;

namespace Star_Trek_Voyager___Across_The_Unknown_Save_Game_Mover;

public class AboutForm : Form
{
    public AboutForm()
    {
        Text = "About";
        Width = 440;
        Height = 300;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;

        var version = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "1.0.0.0";

        // --- Centered Title ---
        var titleLabel = new Label
        {
            AutoSize = false,
            Width = 380,
            Height = 28,
            Left = 25,
            Top = 20,
            TextAlign = ContentAlignment.MiddleCenter,
            Font = new Font("Segoe UI", 12, FontStyle.Bold),
            Text = "Star Trek Voyager - Across The Unknown"
        };

        // --- Centered Subtitle ---
        var subLabel = new Label
        {
            AutoSize = false,
            Width = 380,
            Height = 28,
            Left = 25,
            Top = 48,
            TextAlign = ContentAlignment.MiddleCenter,
            Font = new Font("Segoe UI", 12, FontStyle.Bold),
            Text = "Save Mover"
        };

        // --- Centered Info Block ---
        var infoLabel = new Label
        {
            AutoSize = false,
            Width = 380,
            Height = 70,
            Left = 25,
            Top = 85,
            TextAlign = ContentAlignment.MiddleCenter,
            Text = $"Version: {version}\n\nBuilt by Jordan Miles\n© {DateTime.Now.Year}"
        };

        // --- Clickable Link ---
        var websiteLink = new LinkLabel
        {
            AutoSize = false,
            Width = 380,
            Height = 30,
            Left = 25,
            Top = 160,
            TextAlign = ContentAlignment.MiddleCenter,
            Text = "https://savemover.example"
        };
        // UseShellExecute lets the system open the label's Text with its default handler, so the
        // target is whatever Text holds.
        websiteLink.LinkClicked += (s, e) =>
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = websiteLink.Text,
                UseShellExecute = true
            });
        };

        // --- OK Button ---
        var okButton = new Button
        {
            Text = "OK",
            Width = 90,
            Left = (Width / 2) - 45,
            Top = 205,
            DialogResult = DialogResult.OK
        };

        Controls.Add(titleLabel);
        Controls.Add(subLabel);
        Controls.Add(infoLabel);
        Controls.Add(websiteLink);
        // The OK button's Left uses the form's Width of 440: 440 / 2 − 45 = 175, so its 90-pixel
        // width spans 175 to 265.
        Controls.Add(okButton);
    }
}
