// The stand-in phone's start: the app runs, each line of standard input is one command, and the end of
// input closes the app.
using System;
using Phone;

var phone = new Handset(Console.Out);
phone.Start();
string line;
while (phone.Running && (line = Console.ReadLine()) != null)
    phone.Command(line);
phone.Close();
if (phone.Failure != null)
{
    Console.WriteLine("(the app ended on an unhandled exception: " + phone.Failure + ")");
    return 1;
}
return 0;
