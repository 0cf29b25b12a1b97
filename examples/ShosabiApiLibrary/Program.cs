// Example: starts the evidence API stand-in on a free 127.0.0.1 port, then calls ApiManager's
// GetEventName, GetStates and SaveData and prints what comes back.
using System;
using System.Text;
using ShosabiApiLibrary;
using ShosabiApiServer;

// ApiManager decodes the answers as Shift_JIS, which .NET has once the code pages are registered.
Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

using var server = new ApiServer(0, "drabevel", "drabevel-secret", "user", "password");
server.AddEvent("EV0001", "歩行訓練", "春の計測会");
server.AddCheck("ID0001", 2, new[] { "S0001", "2024-05-01T10:00:00", "検査正常", "data/S0001.zip", "data/S0001.json" });

var api = new ApiManager(server.Url, "drabevel", "drabevel-secret", "user", "password");
var ev = api.GetEventName("EV0001");
Console.WriteLine($"GetEventName(EV0001): result={ev.Result} training={ev.TrainingName} event={ev.EventName}");
var states = api.GetStates("ID0001");
Console.WriteLine($"GetStates(ID0001): result={states.Result} id={states.IdentificationId} status={states.DataStatus}");
foreach (var item in states.CheckResults)
{
    Console.WriteLine($"  {item.ShosabiId} {item.MeasurementTime} {item.Description} {item.TargetPath} {item.JsonPath}");
}
var saved = api.SaveData("ID0001");
Console.WriteLine($"SaveData(ID0001): result={saved.Result} id={saved.IdentificationId} status={saved.DataStatus}");
Console.WriteLine($"GetEventName(EV9999): result={api.GetEventName("EV9999").Result}");
