/*
 * Shows a grid of signals, one row each with a number, name, address and eight fixed-choice
 * columns, and keeps it in a text file of sheets. Settings read from the application config give
 * the window's headers, status texts, file name and default row count before any control is built.
 * The file holds a "[name]" line per sheet followed by one tab-separated line per row; loading
 * reads one sheet into the grid, and saving rewrites the whole file with the current sheet
 * replaced or appended. The isModified flag, set by cell edits, drives the title's mark and
 * automatic saves on sheet switch and close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

public sealed class MainForm : Form {
    private int rowIndex;
    private int columnIndex;
    private string sheetName;
    private string filePath;
    private string formTitle;
    private string fileName;
    private string header1;
    private string header2;
    private string protocol;
    private string equipmentName;
    private string equipmentClass;
    private string equipmentLocation;
    private string bayName;
    /// <summary>
    /// True once a cell has changed since the last load or save; SelectSheet and FormClosed save
    /// the sheet while it is true.
    /// </summary>
    private bool isModified;
    private TextBox editingTextBox;
    private ComboBox editingComboBox;
    /// <summary>
    /// Text of the cell as editing began, compared with newCellValue when editing ends.
    /// </summary>
    private string oldCellValue;
    private string newCellValue;
    /// <summary>
    /// Starting row count from the SignalCount setting; it seeds signalCountUpDown, whose value
    /// NewTable uses.
    /// </summary>
    private int signalCount;
    private IContainer components;
    private TableLayoutPanel buttonLayout;
    private Button button1;
    private Button button2;
    private Button button3;
    private Button button4;
    private Button button5;
    private TableLayoutPanel headerLayout;
    private Label label1;
    private Label label2;
    private NumericUpDown signalCountUpDown;
    private DataGridView dgOutputDGAnalogDigitalTable;
    private DataGridViewTextBoxColumn textColumn1;
    private DataGridViewTextBoxColumn textColumn2;
    private DataGridViewTextBoxColumn textColumn3;
    private DataGridViewComboBoxColumn comboColumn1;
    private DataGridViewComboBoxColumn comboColumn2;
    private DataGridViewComboBoxColumn comboColumn3;
    private DataGridViewComboBoxColumn comboColumn4;
    private DataGridViewComboBoxColumn comboColumn5;
    private DataGridViewComboBoxColumn comboColumn6;
    private DataGridViewComboBoxColumn comboColumn7;
    private DataGridViewComboBoxColumn comboColumn8;

    public MainForm() {
        // Config values must be read before InitForm, which needs fileName for the file path and
        // the other strings for labels and status items.
        UpdateDisplayedInfo(ref formTitle, ref fileName, ref header1, ref header2, ref protocol, ref equipmentName, ref equipmentClass, ref equipmentLocation, ref bayName, ref signalCount);
        InitForm();
    }

    private void newItem_Click(object sender, EventArgs e) {
        // Each event handler and helper here hands this and its arguments to the session's Execute
        // with a key string; its steps sit in the method whose Body attribute carries the same
        // key.
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "W`P1@NK'![", new object[] { this, sender, e });
    }

    private void InitStatusStrip() {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "](CuCNK'![", new object[] { this });
    }

    private void InitCenterControls() {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "nFDR\"NK'![", new object[] { this });
    }

    private void InitBottomControls() {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "q%&IGNK'![", new object[] { this });
    }

    private void InitTopControls() {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "]aKg\\NK'![", new object[] { this });
    }

    private void InitGridColumns() {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "@g%dPNK'![", new object[] { this });
    }

    private int GetSignalIndex(int row) {
        // Evaluate's result is cast to int here, so it must come back as a boxed Int32.
        return (int)ResourceProvider.GetSession().Evaluate(ResourceProvider.OpenResourceStream(), "GetSignalIndex", new object[] { this, row });
    }

    private void NewTable() {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "W!86BNK'![", new object[] { this });
    }

    private void SaveTable() {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "]H<,oNK'![", new object[] { this });
    }

    private void SaveTableAs() {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "Cab:(NK'![", new object[] { this });
    }

    private void saveItem_Click(object sender, EventArgs e) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "+]jYaNK'![", new object[] { this, sender, e });
    }

    private void saveMenuItem_Click(object sender, EventArgs e) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "9NI.6NK'![", new object[] { this, sender, e });
    }

    private void saveAsMenuItem_Click(object sender, EventArgs e) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "Ro#**NK'![", new object[] { this, sender, e });
    }

    private void aboutMenuItem_Click(object sender, EventArgs e) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "p/?s3NK'![", new object[] { this, sender, e });
    }

    private void closeItem_Click(object sender, EventArgs e) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "'iL$PNK'![", new object[] { this, sender, e });
    }

    private void MainForm_FormClosed(object sender, FormClosedEventArgs e) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "SSjFJNK'![", new object[] { this, sender, e });
    }

    private void dgOutputDGAnalogDigitalTable_CellClick(object sender, DataGridViewCellEventArgs e) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "?uCsbNK'![", new object[] { this, sender, e });
    }

    private void dgOutputDGAnalogDigitalTable_DataError(object sender, DataGridViewDataErrorEventArgs e) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "YBZ%fNK'![", new object[] { this, sender, e });
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
        // msg is passed boxed in the array and copied back in finally, so the ref parameter gets
        // whatever the array holds even if Evaluate throws.
        object[] args = new object[] { this, msg, keyData };
        Invoker invoker = ResourceProvider.GetSession();
        Stream stream = ResourceProvider.OpenResourceStream();
        try {
            return (bool)invoker.Evaluate(stream, "[<.ChNK'![", args);
        } finally {
            msg = (Message)args[1];
        }
    }

    private string Program_BaseForm_FormTitle(string title) {
        return (string)ResourceProvider.GetSession().Evaluate(ResourceProvider.OpenResourceStream(), "Program_BaseForm_FormTitle", new object[] { this, title });
    }

    private void SelectSheet(int sheetIndex) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "WecUpNK'![", new object[] { this, sheetIndex });
    }

    private void dgOutputDGAnalogDigitalTable_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "Xd\"d*NK'![", new object[] { this, sender, e });
    }

    private void dgOutputDGAnalogDigitalTable_CellEndEdit(object sender, DataGridViewCellEventArgs e) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "_e>$jNK'![", new object[] { this, sender, e });
    }

    private void dgOutputDGAnalogDigitalTable_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "BpO^=NK'![", new object[] { this, sender, e });
    }

    private void dgOutputDGAnalogDigitalTable_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "0PZT.NK'![", new object[] { this, sender, e });
    }

    private void LoadDGAnalogDigitalSignals(int sheetInd) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "b+=QQNK'![", new object[] { this, sheetInd });
    }

    protected override void Dispose(bool disposing) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), ":p#\\;NK'![", new object[] { this, disposing });
    }

    private void InitializeComponent() {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "DE!Q9NK'![", new object[] { this });
    }

    private static void UpdateDisplayedInfo(ref string title, ref string fileName, ref string header1, ref string header2, ref string protocol, ref string equipName, ref string equipClass, ref string equipLoc, ref string bayName, ref int nDgAnalogDigitalSignals) {
        // The ref values travel only through this array: they go in as its elements and are read
        // back from it in finally, so args[9] must hold a boxed int or the unboxing throws.
        object[] args = new object[] { title, fileName, header1, header2, protocol, equipName, equipClass, equipLoc, bayName, nDgAnalogDigitalSignals };
        Invoker invoker = ResourceProvider.GetSession();
        Stream stream = ResourceProvider.OpenResourceStream();
        try {
            invoker.Execute(stream, "8be:+NK'![", args);
        } finally {
            title = (string)args[0];
            fileName = (string)args[1];
            header1 = (string)args[2];
            header2 = (string)args[3];
            protocol = (string)args[4];
            equipName = (string)args[5];
            equipClass = (string)args[6];
            equipLoc = (string)args[7];
            bayName = (string)args[8];
            nDgAnalogDigitalSignals = (int)args[9];
        }
    }

    private void InitForm() {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "Sbe>,NK'![", new object[] { this });
    }

    private int sheetIndex;
    private ToolStripStatusLabel sheetLabel;

    [Body("8be:+NK'![")]
    private static void UpdateDisplayedInfoBody(ref string title, ref string fileName, ref string header1, ref string header2, ref string protocol, ref string equipName, ref string equipClass, ref string equipLoc, ref string bayName, ref int nDgAnalogDigitalSignals) {
        // A missing key yields null, which the labels accept, but int.Parse below throws for a
        // missing or non-numeric SignalCount, and Path.GetFullPath in InitFormBody throws for a
        // null FileName.
        title = ConfigurationManager.AppSettings["Title"];
        fileName = ConfigurationManager.AppSettings["FileName"];
        header1 = ConfigurationManager.AppSettings["Header1"];
        header2 = ConfigurationManager.AppSettings["Header2"];
        protocol = ConfigurationManager.AppSettings["Protocol"];
        equipName = ConfigurationManager.AppSettings["EquipmentName"];
        equipClass = ConfigurationManager.AppSettings["EquipmentClass"];
        equipLoc = ConfigurationManager.AppSettings["EquipmentLocation"];
        bayName = ConfigurationManager.AppSettings["BayName"];
        nDgAnalogDigitalSignals = int.Parse(ConfigurationManager.AppSettings["SignalCount"]);
    }

    [Body("Sbe>,NK'![")]
    private void InitFormBody() {
        // A relative FileName is resolved against the current directory once here; later loads and
        // saves use filePath.
        filePath = Path.GetFullPath(fileName);
        SuspendLayout();
        InitializeComponent();
        // The grid is added first: docking lays out the Controls collection from its end backward,
        // so the Fill grid gets the space the top panel, menu, buttons and status strip leave.
        InitCenterControls();
        InitTopControls();
        InitBottomControls();
        InitStatusStrip();
        ResumeLayout(true);
        // Loading the first sheet comes last because it needs the grid and the status label built
        // above.
        SelectSheet(0);
    }

    [Body("DE!Q9NK'![")]
    private void InitializeComponentBody() {
        components = new Container();
        ClientSize = new Size(1000, 600);
        StartPosition = FormStartPosition.CenterScreen;
        FormClosed += MainForm_FormClosed;
    }

    [Body("]aKg\\NK'![")]
    private void InitTopControlsBody() {
        label1 = new Label { Text = header1, AutoSize = true, Anchor = AnchorStyles.Left };
        label2 = new Label { Text = header2, AutoSize = true, Anchor = AnchorStyles.Left };
        // Minimum and Maximum are set before Value, since object initializers assign in order and
        // Value must lie within them: a SignalCount of 500 would throw against the default maximum
        // of 100, and anything outside 1 to 1000 still throws.
        signalCountUpDown = new NumericUpDown { Minimum = 1, Maximum = 1000, Value = signalCount };
        headerLayout = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 3 };
        headerLayout.Controls.AddRange(new Control[] { label1, label2, signalCountUpDown });
        Controls.Add(headerLayout);

        ToolStripMenuItem file = new ToolStripMenuItem("&File");
        file.DropDownItems.Add("&New", null, newItem_Click);
        file.DropDownItems.Add("&Save", null, saveMenuItem_Click);
        file.DropDownItems.Add("Save &as...", null, saveAsMenuItem_Click);
        file.DropDownItems.Add("&Close", null, closeItem_Click);
        ToolStripMenuItem help = new ToolStripMenuItem("&Help");
        help.DropDownItems.Add("&About", null, aboutMenuItem_Click);
        // The menu is added after the header panel and both dock at the top, so the menu is laid
        // out first and sits above it.
        MenuStrip menu = new MenuStrip();
        menu.Items.AddRange(new ToolStripItem[] { file, help });
        MainMenuStrip = menu;
        Controls.Add(menu);
    }

    [Body("nFDR\"NK'![")]
    private void InitCenterControlsBody() {
        dgOutputDGAnalogDigitalTable = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
        // Columns must exist before rows are added; their order is the order of fields in each
        // saved line.
        InitGridColumns();
        dgOutputDGAnalogDigitalTable.CellClick += dgOutputDGAnalogDigitalTable_CellClick;
        dgOutputDGAnalogDigitalTable.DataError += dgOutputDGAnalogDigitalTable_DataError;
        dgOutputDGAnalogDigitalTable.EditingControlShowing += dgOutputDGAnalogDigitalTable_EditingControlShowing;
        dgOutputDGAnalogDigitalTable.CellEndEdit += dgOutputDGAnalogDigitalTable_CellEndEdit;
        dgOutputDGAnalogDigitalTable.CellValidating += dgOutputDGAnalogDigitalTable_CellValidating;
        dgOutputDGAnalogDigitalTable.CellValueChanged += dgOutputDGAnalogDigitalTable_CellValueChanged;
        Controls.Add(dgOutputDGAnalogDigitalTable);
    }

    [Body("@g%dPNK'![")]
    private void InitGridColumnsBody() {
        // The read-only first column holds the 1-based number from GetSignalIndex.
        textColumn1 = new DataGridViewTextBoxColumn { HeaderText = "No", ReadOnly = true, Width = 40 };
        textColumn2 = new DataGridViewTextBoxColumn { HeaderText = "Name", Width = 200 };
        // The third column is the one CellValidatingBody restricts to whole numbers.
        textColumn3 = new DataGridViewTextBoxColumn { HeaderText = "Address" };
        comboColumn1 = Combo("Type", "Analog", "Digital");
        comboColumn2 = Combo("Direction", "Input", "Output");
        comboColumn3 = Combo("Data", "Bool", "Int", "Float");
        comboColumn4 = Combo("Unit", "-", "V", "kV", "A", "MW", "Mvar", "Hz");
        comboColumn5 = Combo("Scale", "1", "10", "100", "1000");
        comboColumn6 = Combo("Class", "1", "2", "3");
        comboColumn7 = Combo("Event", "No", "Yes");
        comboColumn8 = Combo("Log", "No", "Yes");
        dgOutputDGAnalogDigitalTable.Columns.AddRange(new DataGridViewColumn[] { textColumn1, textColumn2, textColumn3, comboColumn1, comboColumn2, comboColumn3, comboColumn4, comboColumn5, comboColumn6, comboColumn7, comboColumn8 });
    }

    private static DataGridViewComboBoxColumn Combo(string header, params string[] items) {
        // The listed strings are the only values a cell of this column can show; a loaded value
        // not among them raises DataError.
        DataGridViewComboBoxColumn column = new DataGridViewComboBoxColumn { HeaderText = header, Width = 80 };
        column.Items.AddRange(items);
        return column;
    }

    [Body("q%&IGNK'![")]
    private void InitBottomControlsBody() {
        button1 = new Button { Text = "New" };
        button2 = new Button { Text = "Save" };
        button3 = new Button { Text = "Save as" };
        button4 = new Button { Text = "About" };
        button5 = new Button { Text = "Close" };
        // The buttons reuse the menu handlers, so a button and its menu item do the same thing.
        button1.Click += newItem_Click;
        button2.Click += saveItem_Click;
        button3.Click += saveAsMenuItem_Click;
        button4.Click += aboutMenuItem_Click;
        button5.Click += closeItem_Click;
        buttonLayout = new TableLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, ColumnCount = 5 };
        buttonLayout.Controls.AddRange(new Control[] { button1, button2, button3, button4, button5 });
        Controls.Add(buttonLayout);
    }

    [Body("](CuCNK'![")]
    private void InitStatusStripBody() {
        sheetLabel = new ToolStripStatusLabel();
        StatusStrip status = new StatusStrip();
        // Three fixed texts from the config, then sheetLabel, which SelectSheetBody updates with
        // the current sheet's name.
        status.Items.Add(protocol);
        status.Items.Add(equipmentName + " (" + equipmentClass + ", " + equipmentLocation + ")");
        status.Items.Add(bayName);
        status.Items.Add(sheetLabel);
        Controls.Add(status);
    }

    /// <summary>
    /// The window title: the program's title, the table file's name and a mark while modified.
    /// </summary>
    [Body("Program_BaseForm_FormTitle")]
    private string Program_BaseForm_FormTitleBody(string title) {
        // For example title "Editor", fileName "signals.txt" and a pending change give "Editor -
        // signals.txt *".
        return title + " - " + fileName + (isModified ? " *" : "");
    }

    [Body("GetSignalIndex")]
    private int GetSignalIndexBody(int row) {
        // Row 0 is numbered 1.
        return row + 1;
    }

    [Body("W!86BNK'![")]
    private void NewTableBody() {
        dgOutputDGAnalogDigitalTable.Rows.Clear();
        // signalCountUpDown.Value is a decimal, so the count is whatever the control shows now,
        // not the config value; each row gets only its number and the other cells stay empty.
        for (int row = 0; row < signalCountUpDown.Value; row++) {
            dgOutputDGAnalogDigitalTable.Rows.Add(GetSignalIndex(row).ToString());
        }
    }

    /// <summary>
    /// The table file's sheets, each a list whose first line is its "[name]".
    /// </summary>
    private List<List<string>> ReadSheets() {
        List<List<string>> sheets = new List<List<string>>();
        // A missing file reads as no sheets.
        foreach (string line in File.Exists(filePath) ? File.ReadAllLines(filePath) : new string[0]) {
            if (line.StartsWith("[") && line.EndsWith("]")) {
                sheets.Add(new List<string> { line });
            } else if (sheets.Count > 0 && line.Length > 0) {
                // Lines before the first header and empty lines are dropped.
                sheets[sheets.Count - 1].Add(line);
            }
        }
        return sheets;
    }

    [Body("]H<,oNK'![")]
    private void SaveTableBody() {
        // The header line wraps sheetName in brackets, the form ReadSheets recognises.
        List<string> sheet = new List<string> { "[" + sheetName + "]" };
        foreach (DataGridViewRow row in dgOutputDGAnalogDigitalTable.Rows) {
            // Each row becomes its cells in column order joined by tabs, with empty cells as empty
            // strings; with eleven columns a line holds ten tabs and so is never dropped as empty
            // on reading.
            sheet.Add(string.Join("\t", row.Cells.Cast<DataGridViewCell>().Select(cell => Convert.ToString(cell.Value))));
        }
        // The file is reread so every other sheet is written back unchanged; the current sheet
        // replaces the one with the identical header line, or goes at the end if there is none.
        List<List<string>> sheets = ReadSheets();
        int index = sheets.FindIndex(other => other[0] == sheet[0]);
        if (index < 0) {
            sheets.Add(sheet);
        } else {
            sheets[index] = sheet;
        }
        // The whole file is rewritten, and created if absent.
        File.WriteAllLines(filePath, sheets.SelectMany(lines => lines));
        isModified = false;
        Text = Program_BaseForm_FormTitle(formTitle);
    }

    [Body("Cab:(NK'![")]
    private void SaveTableAsBody() {
        using (SaveFileDialog dialog = new SaveFileDialog { FileName = fileName, Filter = "Table files (*.txt)|*.txt|All files (*.*)|*.*" }) {
            // Cancelling the dialog returns before any change, so nothing is saved.
            if (dialog.ShowDialog(this) != DialogResult.OK) {
                return;
            }
            // Copying the old file first keeps its other sheets in the new file; SaveTable then
            // writes the current sheet into that copy.
            if (File.Exists(filePath) && dialog.FileName != filePath) {
                File.Copy(filePath, dialog.FileName, true);
            }
            filePath = dialog.FileName;
            fileName = Path.GetFileName(filePath);
        }
        SaveTable();
    }

    [Body("WecUpNK'![")]
    private void SelectSheetBody(int sheetIndex) {
        // Saving must happen before sheetName changes below, because SaveTable writes under the
        // current sheetName.
        if (isModified) {
            SaveTable();
        }
        List<List<string>> sheets = ReadSheets();
        this.sheetIndex = sheetIndex;
        // An index inside the file takes the header's name without brackets; one past it gets a
        // default, so index 2 in a two-sheet file becomes "Sheet3".
        sheetName = sheetIndex < sheets.Count ? sheets[sheetIndex][0].Trim('[', ']') : "Sheet" + (sheetIndex + 1);
        sheetLabel.Text = sheetName;
        LoadDGAnalogDigitalSignals(sheetIndex);
    }

    /// <summary>
    /// Fills the grid from the sheet's lines; a sheet the file lacks starts as a new table.
    /// </summary>
    [Body("b+=QQNK'![")]
    private void LoadDGAnalogDigitalSignalsBody(int sheetInd) {
        List<List<string>> sheets = ReadSheets();
        if (sheetInd < sheets.Count) {
            dgOutputDGAnalogDigitalTable.Rows.Clear();
            // Skip(1) leaves out the header; each line's tab-separated fields fill the cells from
            // the first column on.
            foreach (string line in sheets[sheetInd].Skip(1)) {
                dgOutputDGAnalogDigitalTable.Rows.Add(line.Split('\t'));
            }
        } else {
            NewTable();
        }
        // Cleared after the rows are filled, so a freshly loaded sheet counts as unchanged.
        isModified = false;
        Text = Program_BaseForm_FormTitle(formTitle);
    }

    [Body("W`P1@NK'![")]
    private void newItem_ClickBody(object sender, EventArgs e) {
        NewTable();
    }

    [Body("+]jYaNK'![")]
    private void saveItem_ClickBody(object sender, EventArgs e) {
        SaveTable();
    }

    [Body("9NI.6NK'![")]
    private void saveMenuItem_ClickBody(object sender, EventArgs e) {
        SaveTable();
    }

    [Body("Ro#**NK'![")]
    private void saveAsMenuItem_ClickBody(object sender, EventArgs e) {
        SaveTableAs();
    }

    [Body("p/?s3NK'![")]
    private void aboutMenuItem_ClickBody(object sender, EventArgs e) {
        // ProductName and ProductVersion come from the assembly's attributes.
        MessageBox.Show(this, Application.ProductName + " " + Application.ProductVersion, "About");
    }

    [Body("'iL$PNK'![")]
    private void closeItem_ClickBody(object sender, EventArgs e) {
        Close();
    }

    [Body("SSjFJNK'![")]
    private void MainForm_FormClosedBody(object sender, FormClosedEventArgs e) {
        // Pending changes are saved without asking when the form closes.
        if (isModified) {
            SaveTable();
        }
    }

    [Body("?uCsbNK'![")]
    private void dgOutputDGAnalogDigitalTable_CellClickBody(object sender, DataGridViewCellEventArgs e) {
        // Clicks on a header cell give -1 here.
        rowIndex = e.RowIndex;
        columnIndex = e.ColumnIndex;
    }

    /// <summary>
    /// A value the column can't show (a file value that a combo lacks) is marked on its cell.
    /// </summary>
    [Body("YBZ%fNK'![")]
    private void dgOutputDGAnalogDigitalTable_DataErrorBody(object sender, DataGridViewDataErrorEventArgs e) {
        // Setting ThrowException false keeps the grid from raising the error.
        e.ThrowException = false;
        DataGridViewCell cell = dgOutputDGAnalogDigitalTable[e.ColumnIndex, e.RowIndex];
        // The text is assigned only when it differs from what the cell already shows.
        if (cell.ErrorText != e.Exception.Message) {
            cell.ErrorText = e.Exception.Message;
        }
    }

    [Body("[<.ChNK'![")]
    private bool ProcessCmdKeyBody(ref Message msg, Keys keyData) {
        // Handled shortcuts return true so the grid doesn't act on them as well; all other keys go
        // to the base class.
        switch (keyData) {
        case Keys.Control | Keys.N:
            newItem_Click(this, EventArgs.Empty);
            return true;
        case Keys.Control | Keys.S:
            saveItem_Click(this, EventArgs.Empty);
            return true;
        case Keys.Control | Keys.PageDown:
            // The upper bound is the sheet count, one past the last index, so from the last sheet
            // this opens an unsaved default sheet: in a two-sheet file index 1 goes to 2, named
            // "Sheet3".
            SelectSheet(Math.Min(sheetIndex + 1, ReadSheets().Count));
            return true;
        case Keys.Control | Keys.PageUp:
            // Math.Max keeps the index at 0 or more.
            SelectSheet(Math.Max(0, sheetIndex - 1));
            return true;
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }

    [Body("Xd\"d*NK'![")]
    private void dgOutputDGAnalogDigitalTable_EditingControlShowingBody(object sender, DataGridViewEditingControlShowingEventArgs e) {
        // The editing control is a TextBox for text columns and a ComboBox for combo columns; the
        // as-casts leave the other field null.
        editingTextBox = e.Control as TextBox;
        editingComboBox = e.Control as ComboBox;
        // CurrentCell is the cell about to be edited, so this keeps its value from before the
        // edit.
        oldCellValue = Convert.ToString(dgOutputDGAnalogDigitalTable.CurrentCell.Value);
    }

    [Body("_e>$jNK'![")]
    private void dgOutputDGAnalogDigitalTable_CellEndEditBody(object sender, DataGridViewCellEventArgs e) {
        // Convert.ToString turns a null cell into an empty string, so an empty cell and a null
        // compare equal.
        newCellValue = Convert.ToString(dgOutputDGAnalogDigitalTable[e.ColumnIndex, e.RowIndex].Value);
        // The OR keeps an earlier change marked: ending an edit with the same text leaves the flag
        // as it was.
        isModified |= newCellValue != oldCellValue;
        editingTextBox = null;
        editingComboBox = null;
        Text = Program_BaseForm_FormTitle(formTitle);
    }

    /// <summary>
    /// The address column takes whole numbers only: anything else keeps the cell in edit with its error shown.
    /// </summary>
    [Body("BpO^=NK'![")]
    private void dgOutputDGAnalogDigitalTable_CellValidatingBody(object sender, DataGridViewCellValidatingEventArgs e) {
        string text = Convert.ToString(e.FormattedValue);
        int number;
        // Empty text and every other column pass; for example "12a" in the address column cancels
        // the edit.
        e.Cancel = e.ColumnIndex == textColumn3.Index && text.Length > 0 && !int.TryParse(text, out number);
        // A passing value clears the cell's error text, including one set by the DataError
        // handler.
        dgOutputDGAnalogDigitalTable[e.ColumnIndex, e.RowIndex].ErrorText = e.Cancel ? "Not a number: " + text : "";
    }

    [Body("0PZT.NK'![")]
    private void dgOutputDGAnalogDigitalTable_CellValueChangedBody(object sender, DataGridViewCellEventArgs e) {
        rowIndex = e.RowIndex;
        columnIndex = e.ColumnIndex;
        // Any value change marks the table modified, without comparing to the old value.
        isModified = true;
        Text = Program_BaseForm_FormTitle(formTitle);
    }

    [Body(":p#\\;NK'![")]
    private void DisposeBody(bool disposing) {
        // components is disposed only on explicit disposal; the base Form then disposes its
        // controls.
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
