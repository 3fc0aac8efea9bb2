// Starts the job board API stand-in: dotnet run --project stubs/Api [-- http://127.0.0.1:5296]
using StubApi;

var url = args.FirstOrDefault() ?? "http://127.0.0.1:5296";
var board = JobBoard.Load(Path.Combine(AppContext.BaseDirectory, "data.json"));
await JobBoardApi.Create(url, board).RunAsync();
