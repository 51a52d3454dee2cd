// Stand-in for a run-time file chooser: Unity has no file dialog at run time. The chosen path is the
// next line of the program's standard input; a blank line or the end of input cancels.
using System;
using System.IO;

public static class FileChooser {
    /// <summary>Asks for a file with that extension and hands its path to onChosen; nothing is handed on when cancelled.</summary>
    public static void ChooseFile(string extension, Action<string> onChosen) {
        Console.WriteLine("File chooser: type the path of a ." + extension + " file");
        string path = Console.In.ReadLine()?.Trim();
        if (string.IsNullOrEmpty(path)) {
            Console.WriteLine("File chooser: cancelled");
            return;
        }
        if (!File.Exists(path) || !path.EndsWith("." + extension, StringComparison.OrdinalIgnoreCase)) {
            Console.WriteLine("File chooser: no ." + extension + " file at " + path);
            return;
        }
        Console.WriteLine("File chooser: chose " + path);
        onChosen(path);
    }
}
