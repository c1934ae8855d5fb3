#:project ../src/Iso286Lib.csproj
// Grenzabmasse für ein Nennmass (mm) und Toleranzklassen: gross = Bohrung, klein = Welle
// dotnet run example/Example.cs -- 50 H7 g6
using System.Globalization;
using ISO286LibCSharp;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
double nennmass = double.Parse(args[0]);
foreach (string toleranzlage in args[1..])
{
    double es, ei;
    int iret = char.IsUpper(toleranzlage[0])
        ? Iso286Lib.Iso286Bohrung(nennmass, toleranzlage, out es, out ei)
        : Iso286Lib.Iso286Welle(nennmass, toleranzlage, out es, out ei);
    Console.WriteLine(iret == 0 ? $"{toleranzlage}: {iret} es {es} ei {ei}" : $"{toleranzlage}: {iret}");
}
