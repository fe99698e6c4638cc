using System;
using System.Globalization;

// Prints the number given on the command line as Format.FormatNumber writes it.
Console.WriteLine(Format.FormatNumber(decimal.Parse(args[0], CultureInfo.InvariantCulture)));
