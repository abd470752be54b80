// Stands in for the core setup program that the release host serves inside <version>/app.zip and
// that the web setup package (Minovel.Setup) hands off to as Minovel.Setup.exe. It writes the
// arguments it was handed, one a line, to its standard output and to handed-arguments.txt beside
// itself, and exits with 0.
File.WriteAllLines(Path.Combine(AppContext.BaseDirectory, "handed-arguments.txt"), args);
foreach (var argument in args) Console.WriteLine(argument);
return 0;
