/*
 * Backs up the game's .sav files as timestamped copies in a separate folder. Copies are made
 * either all at once on request or whenever a watched file's write time changes. Start checks both
 * paths, records a baseline of current write times, and launches a background loop that rescans
 * the source folder and copies changed files; Stop cancels that loop through a shared
 * CancellationTokenSource. The baseline dictionary is shared between the UI thread and the loop
 * under a lock. Background work reaches the log list only through SafeUiLog.
 */
namespace Star_Trek_Voyager___Across_The_Unknown_Save_Game_Mover;

public partial class SaveGameMoverForm : Form
{
    /// <summary>
    /// This is a pause after each scan finishes, not a fixed period. A scan that copies two changed
    /// files adds at least 2 × 900 ms, so the next scan starts at least 6.8 seconds after the
    /// previous one started.
    /// </summary>
    private static readonly TimeSpan FolderScanInterval = TimeSpan.FromSeconds(5);

    private string sourceSaveGameFolderPath;
    private string destinationBackupFolderPath;

    /// <summary>
    /// Both are non-null only between StartMonitoring and StopMonitoring; cancelling this source
    /// ends the monitor loop.
    /// </summary>
    private CancellationTokenSource? monitoringCancellationTokenSource;
    private Task? monitoringTask;

    /// <summary>
    /// Maps full path to the last-seen UTC write time of each top-level .sav file. It is
    /// case-insensitive like Windows paths, so one file listed with different casing is a single
    /// entry. Every access locks it: a stopped loop that is still mid-scan may write it while Start
    /// rebuilds it on the UI thread.
    /// </summary>
    private readonly Dictionary<string, DateTime> knownFileLastWriteTimesUtc = new(StringComparer.OrdinalIgnoreCase);

    public SaveGameMoverForm()
    {
        InitializeComponent();

        // The defaults are shown in the text boxes, and those boxes, trimmed, become the paths
        // used on each Start or Copy click.
        sourceSaveGameFolderPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "STVoyager",
            "Saved",
            "SaveGames"
        );

        destinationBackupFolderPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            "STVoyager Save Backups"
        );

        sourceFolderTextBox.Text = sourceSaveGameFolderPath;
        destinationFolderTextBox.Text = destinationBackupFolderPath;

        SetWatchingUiState(false);
        LogMessage("Ready. Click 'Start Watching' to begin. Use 'Copy Existing Now' for an initial snapshot.");
    }

    private void aboutMenuItem_Click(object? sender, EventArgs e)
    {
        using var aboutForm = new AboutForm();
        aboutForm.ShowDialog(this);
    }

    private void startWatchingButton_Click(object? sender, EventArgs e)
    {
        sourceSaveGameFolderPath = sourceFolderTextBox.Text.Trim();
        destinationBackupFolderPath = destinationFolderTextBox.Text.Trim();

        if (!Directory.Exists(sourceSaveGameFolderPath))
        {
            MessageBox.Show(
                "Source folder does not exist:\n\n" + sourceSaveGameFolderPath,
                "Invalid source folder",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error
            );
            return;
        }

        try
        {
            // CreateDirectory also succeeds when the folder already exists, so this both creates
            // and checks the path. A failure stops the start with a message.
            Directory.CreateDirectory(destinationBackupFolderPath);
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "Could not create/access destination folder:\n\n" + destinationBackupFolderPath + "\n\n" + ex.Message,
                "Invalid destination folder",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error
            );
            return;
        }

        // The baseline must exist before the loop starts. The first scan then compares against the
        // current write times, and existing saves are not copied on start.
        BuildBaselineFileState();
        StartMonitoring();

        LogMessage("Watching started.");
        LogMessage("Source: " + sourceSaveGameFolderPath);
        LogMessage("Destination: " + destinationBackupFolderPath);
        LogMessage($"Scan interval: {FolderScanInterval.TotalSeconds:0} seconds");

        SetWatchingUiState(true);
    }

    private void stopWatchingButton_Click(object? sender, EventArgs e)
    {
        StopMonitoring();
        LogMessage("Watching stopped.");
        SetWatchingUiState(false);
    }

    private void copyExistingFilesButton_Click(object? sender, EventArgs e)
    {
        // While watching, the text boxes are read-only, so these reassignments leave the paths
        // used by the monitor loop unchanged.
        sourceSaveGameFolderPath = sourceFolderTextBox.Text.Trim();
        destinationBackupFolderPath = destinationFolderTextBox.Text.Trim();

        if (!Directory.Exists(sourceSaveGameFolderPath))
        {
            MessageBox.Show(
                "Source folder does not exist:\n\n" + sourceSaveGameFolderPath,
                "Invalid source folder",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error
            );
            return;
        }

        try
        {
            Directory.CreateDirectory(destinationBackupFolderPath);
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "Could not create/access destination folder:\n\n" + destinationBackupFolderPath + "\n\n" + ex.Message,
                "Invalid destination folder",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error
            );
            return;
        }

        // Runs on the thread pool and is not awaited, so the button handler returns at once. It is
        // independent of watching: it passes CancellationToken.None, so neither Stop nor closing
        // the form cancels it, and it never touches the baseline dictionary.
        _ = Task.Run(async () =>
        {
            SafeUiLog("Copying existing save files (historical copies)...");

            string[] existingSaveFilePaths;
            try
            {
                existingSaveFilePaths = Directory.GetFiles(sourceSaveGameFolderPath, "*.sav", SearchOption.TopDirectoryOnly);
            }
            catch (Exception ex)
            {
                SafeUiLog("Failed to list files: " + ex.Message);
                return;
            }

            int copiedCount = 0;

            foreach (var saveFilePath in existingSaveFilePaths)
            {
                try
                {
                    // Every listed .sav gets a new timestamped copy whether or not it changed.
                    // Files are copied one after another, each after a 900 ms wait, so ten files
                    // take at least nine seconds.
                    await CopySaveFileAsHistoricalVersionAsync(saveFilePath, destinationBackupFolderPath, CancellationToken.None);
                    copiedCount++;
                }
                catch (Exception ex)
                {
                    SafeUiLog($"Copy failed: {Path.GetFileName(saveFilePath)} ({ex.Message})");
                }
            }

            SafeUiLog($"Done. Copied {copiedCount} file(s).");
        });
    }

    private void clearLogButton_Click(object? sender, EventArgs e)
    {
        logListBox.Items.Clear();
    }

    private void browseSourceButton_Click(object? sender, EventArgs e)
    {
        using var folderDialog = new FolderBrowserDialog
        {
            Description = "Select the STVoyager SaveGames folder",
            SelectedPath = sourceFolderTextBox.Text.Trim()
        };

        if (folderDialog.ShowDialog(this) == DialogResult.OK)
        {
            sourceFolderTextBox.Text = folderDialog.SelectedPath;
        }
    }

    private void browseDestinationButton_Click(object? sender, EventArgs e)
    {
        using var folderDialog = new FolderBrowserDialog
        {
            Description = "Select the backup destination folder",
            SelectedPath = destinationFolderTextBox.Text.Trim()
        };

        if (folderDialog.ShowDialog(this) == DialogResult.OK)
        {
            destinationFolderTextBox.Text = folderDialog.SelectedPath;
        }
    }

    private void StartMonitoring()
    {
        monitoringCancellationTokenSource = new CancellationTokenSource();
        var cancellationToken = monitoringCancellationTokenSource.Token;

        monitoringTask = Task.Run(async () =>
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    await ScanFolderAndCopyChangesAsync(cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    SafeUiLog("Monitor error: " + ex.Message);
                }

                // Cancellation during this wait throws OperationCanceledException outside the try,
                // which ends the loop just as the break above does.
                await Task.Delay(FolderScanInterval, cancellationToken);
            }
        }, cancellationToken);
    }

    private void StopMonitoring()
    {
        // Returns at once when not watching, as when the form closes after Stop or without any
        // Start.
        if (monitoringCancellationTokenSource == null) return;

        try
        {
            monitoringCancellationTokenSource.Cancel();
            monitoringCancellationTokenSource.Dispose();
        }
        finally
        {
            monitoringCancellationTokenSource = null;
            monitoringTask = null;
        }
    }

    private void BuildBaselineFileState()
    {
        // Clearing first makes each Start begin from a fresh snapshot, so files changed while
        // stopped are not copied.
        lock (knownFileLastWriteTimesUtc) knownFileLastWriteTimesUtc.Clear();

        string[] saveFilePaths;
        try
        {
            saveFilePaths = Directory.GetFiles(sourceSaveGameFolderPath, "*.sav", SearchOption.TopDirectoryOnly);
        }
        catch
        {
            // If listing fails, the dictionary stays empty, and the first scan records every file
            // without copying any.
            return;
        }

        foreach (var filePath in saveFilePaths)
        {
            try
            {
                var lastWriteTimeUtc = File.GetLastWriteTimeUtc(filePath);
                lock (knownFileLastWriteTimesUtc) knownFileLastWriteTimesUtc[filePath] = lastWriteTimeUtc;
            }
            catch
            {
            }
        }
    }

    private async Task ScanFolderAndCopyChangesAsync(CancellationToken cancellationToken)
    {
        // If the source folder has vanished, this round is skipped. A listing error below
        // propagates to the loop, which logs it and scans again later.
        if (!Directory.Exists(sourceSaveGameFolderPath)) return;

        var saveFilePaths = Directory.GetFiles(sourceSaveGameFolderPath, "*.sav", SearchOption.TopDirectoryOnly);

        foreach (var saveFilePath in saveFilePaths)
        {
            cancellationToken.ThrowIfCancellationRequested();

            DateTime currentLastWriteUtc;
            try
            {
                currentLastWriteUtc = File.GetLastWriteTimeUtc(saveFilePath);
            }
            catch
            {
                continue;
            }

            DateTime knownLastWriteUtc;
            lock (knownFileLastWriteTimesUtc)
            {
                // A file seen for the first time, such as a save created after Start, is only
                // recorded here; it is copied on its next write-time change.
                if (!knownFileLastWriteTimesUtc.TryGetValue(saveFilePath, out knownLastWriteUtc))
                {
                    knownFileLastWriteTimesUtc[saveFilePath] = currentLastWriteUtc;
                    continue;
                }
            }

            // Any difference, later or earlier, counts as a change. The new time is stored before
            // copying, so a failed copy is not retried until the file changes again.
            if (knownLastWriteUtc != currentLastWriteUtc)
            {
                lock (knownFileLastWriteTimesUtc) knownFileLastWriteTimesUtc[saveFilePath] = currentLastWriteUtc;
                await CopySaveFileAsHistoricalVersionAsync(saveFilePath, destinationBackupFolderPath, cancellationToken);
            }
        }
    }

    /// <summary>
    /// Appends local time to the second after the full original name, so A.sav becomes A.sav.
    /// followed by yyyyMMdd_HHmmss. The help text tells users to remove this suffix to restore a
    /// save.
    /// </summary>
    private static string BuildHistoricalBackupFileName(string sourceFilePath)
    {
        var originalFileName = Path.GetFileName(sourceFilePath);
        var timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
        return $"{originalFileName}.{timestamp}";
    }

    private async Task CopySaveFileAsHistoricalVersionAsync(
        string sourceFilePath,
        string destinationFolderPath,
        CancellationToken cancellationToken)
    {
        var sourceFileName = Path.GetFileName(sourceFilePath);
        if (string.IsNullOrWhiteSpace(sourceFileName)) return;
        if (!File.Exists(sourceFilePath)) return;

        // Wait briefly to help avoid locked file
        await Task.Delay(900, cancellationToken);

        // The name is built after the delay, so the timestamp reflects when the copy starts, not
        // when the change was seen.
        var historicalFileName = BuildHistoricalBackupFileName(sourceFilePath);
        var destinationFilePath = Path.Combine(destinationFolderPath, historicalFileName);

        await CopyFileWithRetryAsync(sourceFilePath, destinationFilePath, cancellationToken);

        SafeUiLog($"Backed up: {sourceFileName}  →  {historicalFileName}");
    }

    /// <summary>
    /// Tries up to ten times with a 300 ms wait after each failure, so a file that stays locked
    /// fails after about 3 seconds of waiting. Other exceptions and cancellation reach the caller
    /// at once.
    /// </summary>
    private static async Task CopyFileWithRetryAsync(
        string sourceFilePath,
        string destinationFilePath,
        CancellationToken cancellationToken)
    {
        const int maxAttempts = 10;

        for (int attempt = 1; attempt <= maxAttempts; attempt++)
        {
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                // FileShare.ReadWrite lets this open succeed while another process holds the file
                // for writing, provided that process permits reading.
                using var sourceStream = new FileStream(
                    sourceFilePath,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.ReadWrite);

                // CreateNew never overwrites: an existing file at this path throws IOException,
                // which is retried like a lock. A second copy of the same file within one second
                // therefore ends in the final IOException.
                using var destinationStream = new FileStream(
                    destinationFilePath,
                    FileMode.CreateNew,
                    FileAccess.Write,
                    FileShare.None);

                await sourceStream.CopyToAsync(destinationStream, 81920, cancellationToken);
                return;
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }

            await Task.Delay(300, cancellationToken);
        }

        throw new IOException("File copy failed after multiple attempts (file may be locked or still being written).");
    }

    /// <summary>
    /// Locks the path fields and browse buttons while watching, so the paths the monitor loop reads
    /// cannot be changed through the UI until Stop.
    /// </summary>
    private void SetWatchingUiState(bool isWatching)
    {
        startWatchingButton.Enabled = !isWatching;
        stopWatchingButton.Enabled = isWatching;

        browseSourceButton.Enabled = !isWatching;
        browseDestinationButton.Enabled = !isWatching;

        // Copy button remains enabled
        copyExistingFilesButton.Enabled = true;

        sourceFolderTextBox.ReadOnly = isWatching;
        destinationFolderTextBox.ReadOnly = isWatching;

        statusLabel.Text = isWatching ? "Status: Watching" : "Status: Stopped";
    }

    private void LogMessage(string message)
    {
        logListBox.Items.Add($"{DateTime.Now:HH:mm:ss}  {message}");
        // Must run on the UI thread, which is why background code goes through SafeUiLog. Setting
        // TopIndex to the last index scrolls to the newest line.
        logListBox.TopIndex = logListBox.Items.Count - 1;
    }

    /// <summary>
    /// Posts the message to the UI thread without waiting for it. Once the form's window is gone,
    /// even while it is still being disposed, messages are dropped.
    /// </summary>
    private void SafeUiLog(string message)
    {
        if (IsDisposed) return;
        try
        {
            BeginInvoke(new Action(() => LogMessage(message)));
        }
        catch (InvalidOperationException)
        {
        }
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Cancels the monitor loop before the window goes away. A running Copy Existing task is
        // not cancelled, and SafeUiLog drops its later messages.
        StopMonitoring();
        base.OnFormClosing(e);
    }
}
