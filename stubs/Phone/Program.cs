// Starts the phone stand-in: dotnet run --project stubs/Phone -- <server api url> [database file]
using System;
using System.IO;

string dbPath = Path.GetFullPath(args.Length > 1 ? args[1] : "bradeno.db3");
using (var phone = new Phone(args[0], dbPath))
{
    Console.WriteLine(phone.Start());
    string line;
    while ((line = Console.ReadLine()) != null)
        Console.WriteLine(phone.Do(line));
}
