/*
 * Runs ApiManager against an in-process ApiServer that accepts one client id, secret, user and
 * password; each test seeds the server with events or checks and then calls the manager. A check
 * seeded with status 1 reads back as CheckError and one seeded with 2 reads back as CheckOk.
 * SaveData moves a checked id to Registered. The server can expire the tokens it has issued, which
 * shows the manager refreshing them and repeating the call.
 */
using System;
using System.Net;
using System.Text;
using ShosabiApiLibrary;
using ShosabiApiServer;
using Xunit;

public class ApiManagerTests : IDisposable
{
    private readonly ApiServer server = new ApiServer(0, "client", "secret", "user", "pass");

    /// <summary>
    /// Shift JIS is not among .NET Core's built-in encodings, so the code-pages provider is
    /// registered once for the class to let the Japanese names be decoded.
    /// </summary>
    static ApiManagerTests() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    private ApiManager Manager(string password = "pass") => new ApiManager(server.Url, "client", "secret", "user", password, 10000);

    public void Dispose() => server.Dispose();

    [Fact]
    public void GetEventName_ReadsTheNamesInShiftJis()
    {
        server.AddEvent("EV01", "歩行訓練", "春の計測会");
        var response = Manager().GetEventName("EV01");
        Assert.Equal(("OK", "歩行訓練", "春の計測会"), (response.Result, response.TrainingName, response.EventName));
    }

    [Fact]
    public void GetStates_ReadsStatusDescriptionsAndCheckResults()
    {
        server.AddCheck("ID01", 1,
            new[] { "S1", "2024-05-01T10:00:00", "膝の角度が不足", "data/1", "json/1" },
            new[] { "S2", "2024-05-01T10:05:00", "計測時間が短い", "data/2", "json/2" });
        var response = Manager().GetStates("ID01");
        Assert.Equal(DataStatus.CheckError, response.DataStatus);
        // Each status description is followed by Environment.NewLine, including the last one.
        Assert.Equal("膝の角度が不足" + Environment.NewLine + "計測時間が短い" + Environment.NewLine, response.ErrorDescription);
        Assert.Equal(2, response.CheckResults.Count);
        var item = response.CheckResults[1];
        Assert.Equal(("S2", "2024-05-01T10:05:00", "data/2", "json/2"), (item.ShosabiId, item.MeasurementTime, item.TargetPath, item.JsonPath));
    }

    [Fact]
    public void SaveData_RegistersCheckedData()
    {
        server.AddCheck("ID02", 2);
        var manager = Manager();
        var saved = manager.SaveData("ID02");
        Assert.Equal(("OK", "ID02", DataStatus.Registered), (saved.Result, saved.IdentificationId, saved.DataStatus));
        Assert.Equal(DataStatus.Registered, manager.GetStates("ID02").DataStatus);
    }

    [Fact]
    public void ExpiredToken_IsRefreshedAndTheCallRepeated()
    {
        server.AddCheck("ID03", 2);
        var manager = Manager();
        Assert.Equal(DataStatus.CheckOk, manager.GetStates("ID03").DataStatus);
        // After the tokens expire, both a GetStates read and a SaveData call still succeed, so the
        // refresh covers each kind of call.
        server.ExpireTokens();
        Assert.Equal(DataStatus.CheckOk, manager.GetStates("ID03").DataStatus);
        server.ExpireTokens();
        Assert.Equal(DataStatus.Registered, manager.SaveData("ID03").DataStatus);
    }

    [Fact]
    public void UnknownIdsAndBadCredentials_AreRefused()
    {
        var manager = Manager();
        Assert.Equal("NG", manager.GetEventName("NOPE").Result);
        var states = manager.GetStates("NOPE");
        Assert.Equal(("NG", "unknown identification id" + Environment.NewLine), (states.Result, states.ErrorDescription));
        Assert.Equal("NG", manager.SaveData("NOPE").Result);

        // Wrong credentials surface as a WebException that carries the 401 response, not as an NG
        // result.
        var refused = Assert.Throws<WebException>(() => Manager("wrong").GetEventName("EV01"));
        Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
    }
}
