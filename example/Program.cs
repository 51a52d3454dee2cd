// The start: the lobby shows; typed commands, one a line from standard input, each taken inside one
// frame; the end of input ends the program.
using System;

namespace Example {
    public static class Program {
        public static void Main() {
            Scenes.Start();
            string line;
            while ((line = Console.In.ReadLine()) != null) {
                Console.WriteLine("> " + line);
                Commands.Do(line);
            }
        }
    }
}
