using System;
using System.ComponentModel;
using System.IO;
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
    private bool isModified;
    private TextBox editingTextBox;
    private ComboBox editingComboBox;
    private string oldCellValue;
    private string newCellValue;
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
        UpdateDisplayedInfo(ref formTitle, ref fileName, ref header1, ref header2, ref protocol, ref equipmentName, ref equipmentClass, ref equipmentLocation, ref bayName, ref signalCount);
        InitForm();
    }

    private void newItem_Click(object sender, EventArgs e) {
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
}
