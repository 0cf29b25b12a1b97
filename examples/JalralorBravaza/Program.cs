// Sends each command of the licence library once and prints every answer of its Chk event.
// With no valid licence: RegisterLicense is refused and the challenge answers code 1.
using System;
using Jalralor.Bravaza;

var bravaza = new Bravaza(7, "Bravaza example");
bravaza.Chk += answer => Console.WriteLine("  Chk: " + (answer ?? "(null)"));

string madeUpKey = "made-up\n" + Convert.ToBase64String(new byte[128]) + "\n";
foreach (var command in new[] {
    "\tGetLicenseTitle\t",
    "\tGetReqKey\texample",
    "\tRegisterLicense\t" + madeUpKey,
    "challenge",
    "abc" })
{
    string shown = command.Replace("\t", "\\t").Replace("\n", "\\n");
    Console.WriteLine("> " + (shown.Length > 60 ? shown.Substring(0, 60) + "..." : shown));
    try
    {
        bravaza.Exec(command);
    }
    catch (ArgumentException e)
    {
        Console.WriteLine("  ArgumentException: " + e.Message);
    }
}
