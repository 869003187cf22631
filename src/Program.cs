using System;

internal static class Program {
    [STAThread]
    internal static void Main() {
        ResourceProvider.GetSession().bgw(ResourceProvider.OpenResourceStream(), "Npi$iNK'![", (object[])null);
    }
}
