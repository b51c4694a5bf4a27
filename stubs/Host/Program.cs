// Stands in for the phone: one host runs the app for one player; commands come one a line on standard input.
var host = new XOHost.Host();
host.Start(XOHost.HostOptions.Parse(args));
host.Loop(Console.In);
