using System;
using System.Data;
using System.Net;
using System.Net.Sockets;
using STServiceStandIn;
using Xunit;

// The service stand-in, called through the client's own proxy.
public class STServiceTests : IDisposable
{
    readonly HttpListener _listener;
    readonly STUtils.STService.STService _proxy = new STUtils.STService.STService();

    public STServiceTests()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _listener = Program.Start(port, new Service(null));
        _proxy.Url = "http://127.0.0.1:" + port + "/STService.asmx";
    }

    public void Dispose()
    {
        _listener.Close();
    }

    [Fact]
    public void ProfileIsAddedReadAndUpdated()
    {
        int id;
        Assert.False(_proxy.ST_GetUserId("ann@example.org", out id));
        int added = _proxy.ST_AddUser("ann@example.org", "Ann", true, null, 2, true);
        Assert.True(_proxy.ST_GetUserId("ann@example.org", out id));
        Assert.Equal(added, id);

        Assert.True(_proxy.ST_UpdateUser(id, "ann@example.org", "Annie", true, new byte[] { 1, 2 }, 4, false));
        string nick; bool enable, allow; byte[] image; ushort engine;
        Assert.True(_proxy.ST_GetUser("ann@example.org", out id, out nick, out enable, out image, out engine, out allow));
        Assert.Equal(new object[] { added, "Annie", 2, (ushort)4, false }, new object[] { id, nick, image.Length, engine, allow });
    }

    [Fact]
    public void MemberAddedByAddressKeepsIdWhenSigningUp()
    {
        int owner = _proxy.ST_AddUser("ann@example.org", "Ann", true, null, 1, true);
        int member = _proxy.ST_AddUserToSession(_proxy.ST_AddSession("trip", owner), "bob@example.org");
        int id;
        Assert.False(_proxy.ST_GetUserId("bob@example.org", out id));
        Assert.Equal(member, _proxy.ST_AddUser("bob@example.org", "Bob", true, null, 1, true));
    }

    [Fact]
    public void LatestVersionIsTheClientsOwn()
    {
        STUtils.STService.UpdateInformation info = _proxy.ST_CheckVersion("0.1");
        Assert.Equal(typeof(STUtils.STService.STService).Assembly.GetName().Version, new Version(info.LatestVersion));
        Assert.NotEmpty(info.DownloadUrl);
    }

    [Fact]
    public void SessionsAreReadAboveTheLastMax()
    {
        int ann = _proxy.ST_AddUser("ann@example.org", "Ann", true, null, 1, true);
        int bob = _proxy.ST_AddUser("bob@example.org", "Bob", true, null, 1, true);
        int bobs = _proxy.ST_AddSession("his", bob);
        int own = _proxy.ST_AddSession("mine", ann);
        int max;
        DataTable sessions = _proxy.ST_GetUserSearchSessionsEx(ann, 0, out max).Tables[0];
        Assert.Equal(new object[] { "mine", own, true }, sessions.Rows[0].ItemArray);

        // Bob's older session, joined later, still comes above the max.
        _proxy.ST_AddUserToSession(bobs, "ann@example.org");
        int newMax;
        sessions = _proxy.ST_GetUserSearchSessionsEx(ann, max, out newMax).Tables[0];
        Assert.Equal(new object[] { "his", bobs, false }, sessions.Rows[0].ItemArray);
        Assert.Equal(1, sessions.Rows.Count);
        Assert.True(newMax > max);
        Assert.Equal(0, _proxy.ST_GetUserSearchSessionsEx(ann, newMax, out max).Tables[0].Rows.Count);
        Assert.Equal(newMax, max);
    }
}
