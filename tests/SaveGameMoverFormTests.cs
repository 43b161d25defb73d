/*
 * Drives the save-game mover's main window end to end: private controls are reached by field name
 * through reflection, buttons and menu items are clicked, and the log list, status label and
 * backup files are checked. Each test gets its own temporary root with an existing SaveGames
 * source and a Backups destination path. The constructor shows the form and fills both text boxes,
 * and Dispose closes it and deletes the root. The form's work surfaces through the message loop,
 * so tests wait with PumpUntil and answer modal dialogs through WithDialog, whose timer ticks
 * inside the dialog's own loop.
 */
using System.Reflection;
using Star_Trek_Voyager___Across_The_Unknown_Save_Game_Mover;
using Xunit;

// Mono's Windows Forms is not thread-safe across test threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the real main form as a user does, on temporary folders that are removed afterwards.
/// </summary>
public sealed class SaveGameMoverFormTests : IDisposable
{
    /// <summary>
    /// A new GUID in "N" form gives each test instance its own folder, so the recursive delete in
    /// Dispose removes only what that test made.
    /// </summary>
    private readonly string root = Path.Combine(Path.GetTempPath(), "SaveGameMoverTests_" + Guid.NewGuid().ToString("N"));
    private readonly string source;
    private readonly string destination;
    private readonly SaveGameMoverForm form = new();

    public SaveGameMoverFormTests()
    {
        source = Directory.CreateDirectory(Path.Combine(root, "SaveGames")).FullName;
        // Only the path is built here; tests that need the folder to exist first create it
        // themselves.
        destination = Path.Combine(root, "Backups");
        // Button.PerformClick does nothing unless the button can be selected, which needs a
        // visible form, so the form is shown before any click.
        form.Show();
        Control<TextBox>("sourceFolderTextBox").Text = source;
        Control<TextBox>("destinationFolderTextBox").Text = destination;
    }

    public void Dispose()
    {
        form.Close();
        Directory.Delete(root, true);
    }

    [Fact]
    public void CopyExistingNowCopiesEachTopLevelSaveUnderItsTimestampedName()
    {
        File.WriteAllText(Path.Combine(source, "slot_1.sav"), "first");
        File.WriteAllText(Path.Combine(source, "slot_2.sav"), "second");
        File.WriteAllText(Path.Combine(source, "notes.txt"), "not a save");
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(source, "Old")).FullName, "slot_3.sav"), "nested");

        Control<Button>("copyExistingFilesButton").PerformClick();

        // notes.txt and the save inside Old must both be skipped, leaving a count of 2 top-level
        // .sav files.
        Assert.True(PumpUntil(() => Log.Last().EndsWith("Done. Copied 2 file(s)."), 10));
        // Sorting by path puts slot_1's backup first, since the names differ at the slot digit
        // before any timestamp.
        var backups = Directory.GetFiles(destination).OrderBy(path => path).ToArray();
        Assert.Equal(2, backups.Length);
        // A backup's name is the save's name, a dot, eight digits, an underscore and six digits.
        Assert.Matches(@"slot_1\.sav\.\d{8}_\d{6}$", backups[0]);
        Assert.Matches(@"slot_2\.sav\.\d{8}_\d{6}$", backups[1]);
        Assert.Equal("first", File.ReadAllText(backups[0]));
        Assert.Equal("second", File.ReadAllText(backups[1]));
    }

    [Fact]
    public void StartWatchingBacksUpARewrittenSaveOnceAndOnlyRecordsANewOne()
    {
        // The write time is set an hour back, so the later rewrite is a clear change.
        var save = SaveWrittenAnHourAgo();

        Control<Button>("startWatchingButton").PerformClick();

        AssertControlsShowWatching(true);

        File.WriteAllText(save, "after");
        // slot_2 is new; by the test's name it is only recorded, never copied.
        File.WriteAllText(Path.Combine(source, "slot_2.sav"), "new slot");
        Assert.True(PumpUntil(() => Log.Any(line => line.Contains("Backed up: slot_1.sav")), 8));
        // Pumping 6.5 more seconds gives further scans time to run, so Single proves slot_1 was
        // backed up once, with its rewritten content, and slot_2 not at all.
        PumpUntil(() => false, 6.5);

        Assert.Equal("after", File.ReadAllText(Directory.GetFiles(destination).Single()));
    }

    [Fact]
    public void StopWatchingAndClosingTheWindowEndTheScans()
    {
        var save = SaveWrittenAnHourAgo();

        Control<Button>("startWatchingButton").PerformClick();
        Control<Button>("stopWatchingButton").PerformClick();

        AssertControlsShowWatching(false);

        // Watching starts again and the window closes mid-watch; a later rewrite plus 6.5 seconds
        // of pumping must yield no backup.
        Control<Button>("startWatchingButton").PerformClick();
        form.Close();
        File.WriteAllText(save, "after");
        PumpUntil(() => false, 6.5);

        Assert.Empty(Directory.GetFiles(destination));
    }

    [Fact]
    public void BrowseOpensAtTheTextBoxPathAndPutsTheChosenFolderInIt()
    {
        var chosen = Directory.CreateDirectory(Path.Combine(root, "Chosen")).FullName;
        // The destination must exist so each dialog can open at the path its text box holds.
        Directory.CreateDirectory(destination);

        foreach (var (button, textBox) in new[] { ("browseSourceButton", "sourceFolderTextBox"), ("browseDestinationButton", "destinationFolderTextBox") })
        {
            var openedAt = "";
            var openedWith = Control<TextBox>(textBox).Text;
            WithDialog(() => Control<Button>(button).PerformClick(), dialogForm =>
            {
                // The folder browser's own window holds the dialog that the form reads back.
                var dialog = (FolderBrowserDialog)dialogForm.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(dialogForm);
                // The path the dialog opened with is captured before it is replaced by the chosen
                // folder and accepted.
                openedAt = dialog.SelectedPath;
                dialog.SelectedPath = chosen;
                dialogForm.AcceptButton.PerformClick();
            });

            Assert.Equal(openedWith, openedAt);
            Assert.Equal(chosen, Control<TextBox>(textBox).Text);
        }
    }

    [Fact]
    public void ClearLogEmptiesTheLog()
    {
        Control<Button>("clearLogButton").PerformClick();

        Assert.Empty(Log);
    }

    [Fact]
    public void HelpAndAboutMenusOpenTheirDialogs()
    {
        // With no handler, WithDialog just closes the dialog and returns its caption.
        Assert.Equal("Help", WithDialog(() => Control<ToolStripMenuItem>("helpTopMenuItem").PerformClick()));

        var aboutText = "";
        var aboutCaption = WithDialog(() => Control<ToolStripMenuItem>("aboutTopMenuItem").PerformClick(), dialogForm =>
        {
            // The text of every control is joined so the version line can be found wherever it
            // sits.
            aboutText = string.Join("\n", dialogForm.Controls.Cast<Control>().Select(control => control.Text));
            dialogForm.Close();
        });

        Assert.Equal("About", aboutCaption);
        // The expected version is read from the form's assembly, so the check follows any version
        // change.
        Assert.Contains("Version: " + typeof(SaveGameMoverForm).Assembly.GetName().Version, aboutText);
    }

    [Fact]
    public void InvalidFoldersShowAnErrorAndStartNothing()
    {
        File.WriteAllText(Path.Combine(source, "slot_1.sav"), "save");
        // A directory cannot be created beneath a plain file, so a destination inside it is
        // invalid even though its parent path exists.
        var aFile = Path.Combine(root, "a file");
        File.WriteAllText(aFile, "");
        var logLength = Log.Count;

        foreach (var button in new[] { "startWatchingButton", "copyExistingFilesButton" })
        {
            Control<TextBox>("sourceFolderTextBox").Text = Path.Combine(root, "Missing");
            Assert.Equal("Invalid source folder", WithDialog(() => Control<Button>(button).PerformClick()));

            // The source is restored so the second click fails only on the destination.
            Control<TextBox>("sourceFolderTextBox").Text = source;
            Control<TextBox>("destinationFolderTextBox").Text = Path.Combine(aFile, "Backups");
            Assert.Equal("Invalid destination folder", WithDialog(() => Control<Button>(button).PerformClick()));
        }
        // A short pump lets any work that did start show up before checking that status stayed
        // Stopped and no log line was added.
        PumpUntil(() => false, 1.5);

        Assert.Equal("Status: Stopped", Control<Label>("statusLabel").Text);
        Assert.Equal(logLength, Log.Count);
    }

    [Fact]
    public void CopyExistingNowLogsASaveWhoseBackupNameIsTakenAndCopiesTheRest()
    {
        File.WriteAllText(Path.Combine(source, "slot_1.sav"), "blocked");
        File.WriteAllText(Path.Combine(source, "slot_2.sav"), "free");
        // A backup is named after the second its copy starts: take every name slot_1.sav can get soon.
        Directory.CreateDirectory(destination);
        // Twenty consecutive stamps from now on are taken, so as long as the copy starts within
        // that window, slot_1's backup name collides.
        for (var second = 0; second < 20; second++)
        {
            File.WriteAllText(Path.Combine(destination, $"slot_1.sav.{DateTime.Now.AddSeconds(second):yyyyMMdd_HHmmss}"), "older");
        }

        Control<Button>("copyExistingFilesButton").PerformClick();

        Assert.True(PumpUntil(() => Log.Last().EndsWith("Done. Copied 1 file(s)."), 15));
        Assert.Contains(Log, line => line.Contains("Copy failed: slot_1.sav ("));
        Assert.Equal("free", File.ReadAllText(Directory.GetFiles(destination, "slot_2.sav.*").Single()));
        // Every slot_1 backup still holding "older" shows the failed copy overwrote nothing.
        Assert.All(Directory.GetFiles(destination, "slot_1.sav.*"), backup => Assert.Equal("older", File.ReadAllText(backup)));
    }

    private string SaveWrittenAnHourAgo()
    {
        var save = Path.Combine(source, "slot_1.sav");
        File.WriteAllText(save, "before");
        File.SetLastWriteTimeUtc(save, DateTime.UtcNow.AddHours(-1));
        return save;
    }

    private void AssertControlsShowWatching(bool watching)
    {
        Assert.Equal(watching ? "Status: Watching" : "Status: Stopped", Control<Label>("statusLabel").Text);
        Assert.Equal(!watching, Control<Button>("startWatchingButton").Enabled);
        Assert.Equal(watching, Control<Button>("stopWatchingButton").Enabled);
        Assert.Equal(watching, Control<TextBox>("sourceFolderTextBox").ReadOnly);
        Assert.Equal(watching, Control<TextBox>("destinationFolderTextBox").ReadOnly);
        Assert.Equal(!watching, Control<Button>("browseSourceButton").Enabled);
        Assert.Equal(!watching, Control<Button>("browseDestinationButton").Enabled);
    }

    /// <summary>
    /// Each read copies the items into a new list, so later log lines never change a snapshot.
    /// </summary>
    private List<string> Log => Control<ListBox>("logListBox").Items.Cast<string>().ToList();

    /// <summary>
    /// A wrong field name makes GetField return null and GetValue then throws; a wrong type fails
    /// the cast.
    /// </summary>
    private T Control<T>(string fieldName) =>
        (T)typeof(SaveGameMoverForm).GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form);

    private static bool PumpUntil(Func<bool> done, double seconds)
    {
        var deadline = DateTime.Now.AddSeconds(seconds);
        // When done never holds, this simply pumps for the given time, such as 6.5 seconds.
        while (!done() && DateTime.Now < deadline)
        {
            // DoEvents dispatches pending messages, including timer ticks and results posted to
            // the form, which the blocked test thread would otherwise never handle.
            Application.DoEvents();
            Thread.Sleep(20);
        }
        // done is checked once more after the loop, so a condition met exactly at the deadline
        // still counts.
        return done();
    }

    /// <summary>
    /// Runs open, which shows a modal dialog, hands the dialog to handle (or closes it) from a timer,
    /// and returns its caption.
    /// </summary>
    private string? WithDialog(Action open, Action<Form>? handle = null)
    {
        string? caption = null;
        // This timer ticks on the UI thread; while open blocks in a modal loop, that loop
        // dispatches the ticks.
        using var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (sender, e) =>
        {
            // Until a form other than the main one is open, the tick returns and tries again 200
            // ms later.
            var dialogForm = Application.OpenForms.Cast<Form>().LastOrDefault(openForm => openForm != form);
            if (dialogForm == null) return;
            // Stopping first keeps a later tick from handling the same dialog twice.
            timer.Stop();
            caption = dialogForm.Text;
            (handle ?? (openDialog => openDialog.Close()))(dialogForm);
        };
        timer.Start();
        open();
        // If no dialog ever opened, caption is still null.
        return caption;
    }
}
