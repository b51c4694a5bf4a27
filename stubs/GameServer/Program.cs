// Plain stand-in for the XO game server and its sign-in services (Apple, Google); the code is in Server.cs.
GameServerStub.Server.Create(args).Run();
