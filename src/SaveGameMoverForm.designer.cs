namespace Star_Trek_Voyager___Across_The_Unknown_Save_Game_Mover;

partial class SaveGameMoverForm
{
    private System.ComponentModel.IContainer components = null;

    private MenuStrip mainMenuStrip;
    private ToolStripMenuItem helpTopMenuItem;
    private ToolStripMenuItem aboutTopMenuItem;

    private TextBox sourceFolderTextBox;
    private TextBox destinationFolderTextBox;

    private Button browseSourceButton;
    private Button browseDestinationButton;
    private Button startWatchingButton;
    private Button stopWatchingButton;
    private Button copyExistingFilesButton;
    private Button clearLogButton;

    private Label sourceLabel;
    private Label destinationLabel;
    private Label statusLabel;

    private ListBox logListBox;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void aboutTopMenuItem_Click(object sender, EventArgs e)
    {
        using var aboutForm = new AboutForm();
        aboutForm.ShowDialog(this);
    }

    private void helpTopMenuItem_Click(object sender, EventArgs e)
    {
        using var helpForm = new HelpForm();
        helpForm.ShowDialog(this);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();

        mainMenuStrip = new MenuStrip();

        helpTopMenuItem = new ToolStripMenuItem("Help");
        aboutTopMenuItem = new ToolStripMenuItem("About");

        helpTopMenuItem.Click += helpTopMenuItem_Click;
        aboutTopMenuItem.Click += aboutTopMenuItem_Click;

        mainMenuStrip.Items.Add(helpTopMenuItem);
        mainMenuStrip.Items.Add(aboutTopMenuItem);

        sourceFolderTextBox = new TextBox();
        destinationFolderTextBox = new TextBox();
        browseSourceButton = new Button();
        browseDestinationButton = new Button();
        startWatchingButton = new Button();
        stopWatchingButton = new Button();
        copyExistingFilesButton = new Button();
        clearLogButton = new Button();
        sourceLabel = new Label();
        destinationLabel = new Label();
        statusLabel = new Label();
        logListBox = new ListBox();

        SuspendLayout();

        AutoScaleMode = AutoScaleMode.Font;

        Text = "ST: Voyager Save Game Mover (Historical Backups)";
        ClientSize = new Size(900, 500);

        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;

        mainMenuStrip.Left = 0;
        mainMenuStrip.Top = 0;
        mainMenuStrip.Width = ClientSize.Width;
        MainMenuStrip = mainMenuStrip;

        sourceLabel.AutoSize = true;
        sourceLabel.Text = "Source save folder:";
        sourceLabel.Left = 12;
        sourceLabel.Top = 35;

        sourceFolderTextBox.Left = 12;
        sourceFolderTextBox.Top = 52;
        sourceFolderTextBox.Width = 760;

        browseSourceButton.Text = "Browse...";
        browseSourceButton.Left = 780;
        browseSourceButton.Top = 50;
        browseSourceButton.Width = 90;
        browseSourceButton.Click += browseSourceButton_Click;

        destinationLabel.AutoSize = true;
        destinationLabel.Text = "Destination backup folder:";
        destinationLabel.Left = 12;
        destinationLabel.Top = 80;

        destinationFolderTextBox.Left = 12;
        destinationFolderTextBox.Top = 97;
        destinationFolderTextBox.Width = 760;

        browseDestinationButton.Text = "Browse...";
        browseDestinationButton.Left = 780;
        browseDestinationButton.Top = 95;
        browseDestinationButton.Width = 90;
        browseDestinationButton.Click += browseDestinationButton_Click;

        statusLabel.AutoSize = true;
        statusLabel.Text = "Status: Stopped";
        statusLabel.Left = 12;
        statusLabel.Top = 130;

        startWatchingButton.Text = "Start Watching";
        startWatchingButton.Left = 12;
        startWatchingButton.Top = 155;
        startWatchingButton.Width = 140;
        startWatchingButton.Click += startWatchingButton_Click;

        stopWatchingButton.Text = "Stop Watching";
        stopWatchingButton.Left = 162;
        stopWatchingButton.Top = 155;
        stopWatchingButton.Width = 140;
        stopWatchingButton.Click += stopWatchingButton_Click;

        copyExistingFilesButton.Text = "Copy Existing Now";
        copyExistingFilesButton.Left = 312;
        copyExistingFilesButton.Top = 155;
        copyExistingFilesButton.Width = 160;
        copyExistingFilesButton.Click += copyExistingFilesButton_Click;

        clearLogButton.Text = "Clear Log";
        clearLogButton.Left = 780;
        clearLogButton.Top = 155;
        clearLogButton.Width = 90;
        clearLogButton.Click += clearLogButton_Click;

        logListBox.Left = 12;
        logListBox.Top = 190;
        logListBox.Width = 868;
        logListBox.Height = 290;

        Controls.Add(mainMenuStrip);
        Controls.Add(sourceLabel);
        Controls.Add(sourceFolderTextBox);
        Controls.Add(browseSourceButton);
        Controls.Add(destinationLabel);
        Controls.Add(destinationFolderTextBox);
        Controls.Add(browseDestinationButton);
        Controls.Add(statusLabel);
        Controls.Add(startWatchingButton);
        Controls.Add(stopWatchingButton);
        Controls.Add(copyExistingFilesButton);
        Controls.Add(clearLogButton);
        Controls.Add(logListBox);

        ResumeLayout(false);
        PerformLayout();
    }
}
