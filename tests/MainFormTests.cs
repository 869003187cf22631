/*
 * Drives MainForm, the signal table editor, through its private controls and fields, reached by
 * reflection. Each test gets a fresh temporary folder as the working directory, so the form's
 * relative signals.txt is written there and a second form in the same test loads what the first
 * one saved. Test parallelization is off because the working directory is shared by the whole
 * process. The tests cover the row count, the unsaved mark in the title, saving and switching
 * sheets by key, checking the address column, and saving on close.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MainFormTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Captured when the field is initialised, before the constructor changes the directory, so
    /// Dispose can put it back.
    /// </summary>
    private readonly string previous = Environment.CurrentDirectory;

    public MainFormTests()
    {
        Directory.CreateDirectory(folder);
        Environment.CurrentDirectory = folder;
    }

    public void Dispose()
    {
        // The directory is restored first, so the folder being deleted is no longer the process's
        // working directory.
        Environment.CurrentDirectory = previous;
        Directory.Delete(folder, true);
    }

    private static T Field<T>(MainForm form, string name)
    {
        // GetField gives null for a name the form does not have, so a renamed field shows up here
        // as a NullReferenceException.
        return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    private static DataGridView Grid(MainForm form)
    {
        return Field<DataGridView>(form, "dgOutputDGAnalogDigitalTable");
    }

    private static bool Press(MainForm form, Keys keys)
    {
        // The argument array matches ProcessCmdKey's parameters: a default Message, then the key
        // data. Invoke returns whether the form handled the key, as a boxed bool.
        object[] args = { new Message(), keys };
        return (bool)typeof(MainForm).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
    }

    [Fact]
    public void NewMakesTheCountOfNumberedRows()
    {
        using (MainForm form = new MainForm())
        {
            form.Show();
            // A new form starts with 16 rows.
            Assert.Equal(16, Grid(form).Rows.Count);
            Field<NumericUpDown>(form, "signalCountUpDown").Value = 3;
            Field<Button>(form, "button1").PerformClick();
            Assert.Equal(3, Grid(form).Rows.Count);
            // Column 0 numbers the rows as text from 1, so the third row reads "3".
            Assert.Equal("3", Grid(form)[0, 2].Value);
        }
    }

    [Fact]
    public void SavedEditsLoadIntoANewFormAndTheTitleMarksThemUntilSaved()
    {
        using (MainForm form = new MainForm())
        {
            form.Show();
            Assert.Equal("Signal Table - signals.txt", form.Text);
            Grid(form)[1, 0].Value = "Breaker";
            Grid(form)[3, 0].Value = "Digital";
            // Any cell edit appends " *" to the title; saving with button2 takes it off again.
            Assert.Equal("Signal Table - signals.txt *", form.Text);
            Field<Button>(form, "button2").PerformClick();
            Assert.Equal("Signal Table - signals.txt", form.Text);
        }
        // This form is not shown, but it still reads the values saved by the form before it.
        using (MainForm form = new MainForm())
        {
            Assert.Equal("Breaker", Grid(form)[1, 0].Value);
            Assert.Equal("Digital", Grid(form)[3, 0].Value);
        }
    }

    [Fact]
    public void KeysSaveAndSwitchSheetsKeepingEverySheet()
    {
        using (MainForm form = new MainForm())
        {
            Grid(form)[1, 0].Value = "first";
            // Ctrl+S is handled, so ProcessCmdKey returns true.
            Assert.True(Press(form, Keys.Control | Keys.S));
            Assert.True(Press(form, Keys.Control | Keys.PageDown));
            Press(form, Keys.Control | Keys.PageDown);
            Assert.Equal("Sheet2", Field<string>(form, "sheetName"));
            // Convert.ToString turns a null cell into "", so this passes whether the new sheet's
            // cell is empty or null.
            Assert.Equal("", Convert.ToString(Grid(form)[1, 0].Value));
            Grid(form)[1, 0].Value = "second";
            Press(form, Keys.Control | Keys.S);
            // A key the form does not handle returns false.
            Assert.False(Press(form, Keys.A));
        }
        // Only the section lines are compared: the file must hold one bracketed header per sheet,
        // in order, and no others.
        Assert.Equal(new[] { "[Sheet1]", "[Sheet2]" }, File.ReadAllLines("signals.txt").Where(line => line.StartsWith("[")));
        using (MainForm form = new MainForm())
        {
            Assert.Equal("first", Grid(form)[1, 0].Value);
            // One Ctrl+PageDown from the first sheet of a loaded file reaches Sheet2 and shows
            // what was saved there.
            Press(form, Keys.Control | Keys.PageDown);
            Assert.Equal("second", Grid(form)[1, 0].Value);
            Assert.Equal("Sheet2", Field<string>(form, "sheetName"));
        }
    }

    [Fact]
    public void TheAddressColumnRefusesANonNumber()
    {
        using (MainForm form = new MainForm())
        {
            form.Show();
            DataGridView grid = Grid(form);
            // Column 2 is the address column. Editing goes through the form's editingTextBox
            // field, so the test types into that box.
            grid.CurrentCell = grid[2, 0];
            grid.BeginEdit(true);
            Field<TextBox>(form, "editingTextBox").Text = "abc";
            // A non-number makes EndEdit fail: the cell stays in edit mode and gets an error text.
            Assert.False(grid.EndEdit());
            Assert.True(grid.IsCurrentCellInEditMode);
            Assert.NotEqual("", grid[2, 0].ErrorText);
            Field<TextBox>(form, "editingTextBox").Text = "12";
            Assert.True(grid.EndEdit());
            Assert.Equal("12", grid[2, 0].Value);
        }
    }

    [Fact]
    public void ClosingSavesWhatIsUnsavedAndASaveThatFailsThrowsItsOwnError()
    {
        using (MainForm form = new MainForm())
        {
            form.Show();
            Grid(form)[1, 0].Value = "unsaved";
            // Closing with an unsaved edit writes the file before the form goes away.
            form.Close();
        }
        Assert.Contains("unsaved", File.ReadAllText("signals.txt"));

        using (MainForm form = new MainForm())
        {
            form.Show();
            // The private filePath is pointed into a folder that does not exist, so saving cannot
            // create the file.
            typeof(MainForm).GetField("filePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, Path.Combine(folder, "missing", "t.txt"));
            // The save's exception comes out of PerformClick to the caller, rather than being
            // caught or shown.
            Assert.Throws<DirectoryNotFoundException>(() => Field<Button>(form, "button2").PerformClick());
        }
    }
}
