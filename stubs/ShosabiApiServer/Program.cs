// Stand-in for the evidence API server and the S3 storage of its upload: starts ApiServer on 127.0.0.1 and serves until stopped.
// Arguments: PORT CLIENT_ID CLIENT_SECRET USER PASSWORD [event:ID=TRAINING/EVENT_NAME ...] [check:ID=DATA_STATUS ...]
using ShosabiApiServer;

if (args.Length < 5)
{
    Console.Error.WriteLine("usage: ShosabiApiServer PORT CLIENT_ID CLIENT_SECRET USER PASSWORD [event:ID=TRAINING/EVENT_NAME ...] [check:ID=DATA_STATUS ...]");
    return 1;
}
using var server = new ApiServer(int.Parse(args[0]), args[1], args[2], args[3], args[4]);
foreach (var arg in args.Skip(5))
{
    var pair = arg.Split('=', 2);
    if (pair[0].StartsWith("event:")) server.AddEvent(pair[0].Substring(6), pair[1].Split('/', 2)[0], pair[1].Split('/', 2).Last());
    else if (pair[0].StartsWith("check:")) server.AddCheck(pair[0].Substring(6), int.Parse(pair[1]));
}
Console.WriteLine("Evidence API stand-in listening on " + server.Url);
Thread.Sleep(Timeout.Infinite);
return 0;
