// Starts the Mobile API server stand-in: dotnet run --project stubs/MobileApi -- --urls http://127.0.0.1:5080
MobileApiServer.Create(args).Run();
