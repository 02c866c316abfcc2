// Stand-in for the payment server and blob store: `dotnet run --project stubs/PaymentApi -- --urls http://127.0.0.1:5080`.
PaymentApi.PaymentServer.Create(args).Run();
