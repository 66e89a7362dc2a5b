using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Constants;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs that reach the game's web server (its stand-in, started here on a loopback port and
/// reached through http_proxy as the start command does) or the mail server stand-in (started by
/// stubs/mail/mailserver.sh before the tests; MAIL_SPOOL names its folder).
/// </summary>
public class Online : Game
{
	private Process server;
	private readonly DateTime started = DateTime.Now.AddSeconds(-1);

	private void StartServer()
	{
		// Port 0 lets the system pick a free port; the listener is stopped at once so the server
		// can bind that port.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		// The server build is found by swapping the tests' output folder for the server's in this
		// assembly's path.
		string dll = AppContext.BaseDirectory.Replace("/tests/bin/", "/stubs/GameServer/bin/") + "GameServer.dll";
		var info = new ProcessStartInfo("dotnet", dll + " --urls http://127.0.0.1:" + port) { RedirectStandardOutput = true };
		info.Environment["GAMESERVER_DATA"] = Path.Combine(dataDir + "-server", "data.json");
		Directory.CreateDirectory(dataDir + "-server");
		server = Process.Start(info);
		// Waits up to about ten seconds, 100 tries 100 ms apart, for the server to accept a
		// connection; after that the test goes on either way.
		for (int i = 0; i < 100; i++)
		{
			try
			{
				new TcpClient("127.0.0.1", port).Dispose();
				break;
			}
			catch (SocketException)
			{
				Thread.Sleep(100);
			}
		}
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
	}

	/// <summary>Another player on another device: its own saves, e-mail and identifier.</summary>
	private void StartAs(string player)
	{
		Environment.SetEnvironmentVariable("STUB_DATA_DIR", dataDir + player);
		Environment.SetEnvironmentVariable("STUB_DEVICE_ID", "device-" + player);
		Start(player + "@example.com");
	}

	private string MailWith(string subject)
	{
		string spool = Path.Combine(Environment.GetEnvironmentVariable("MAIL_SPOOL") ?? "/tmp/game-mail", "new");
		for (int i = 0; i < 100; i++)
		{
			// Only files written since the test began count, and started is set a second early so
			// a file from that same second still counts. The match requires a line ending in the
			// subject.
			string mail = Directory.Exists(spool) ? Directory.GetFiles(spool).Where(f => File.GetLastWriteTime(f) >= started).Select(File.ReadAllText)
				.FirstOrDefault(m => m.Contains(" " + subject + "\n")) : null;
			if (mail != null)
				return mail.Replace("=\n", string.Empty).Replace("=0A", "\n").Replace("=3D", "=");
			Thread.Sleep(100);
		}
		// After about ten seconds an empty string comes back, so the caller's Contains fails
		// rather than throwing.
		return string.Empty;
	}

	public override void Dispose()
	{
		server?.Kill();
		Environment.SetEnvironmentVariable("STUB_DEVICE_ID", null);
		base.Dispose();
	}

	[Fact]
	public void J20_CloudSaveWipeLoadAndRestore()
	{
		StartServer();
		StartAs("cloud");
		Player.matter = 4321;
		Player.doubleAntimatter = 2;
		Run("call Database.Store");
		Wait(0.1f);
		Run("call HomeMenu.WipeSaveBt");
		Run("press OfferPanel.accept");
		Assert.False(PlayerPrefs.HasKey("Save"));
		Player.matter = 0;
		Player.doubleAntimatter = 0;
		// Restarts with the same player folder and e-mail after the wipe, so 4321 can only come
		// from the cloud.
		Start("cloud@example.com");
		Run("call HomeMenu.CloudLoadBt");
		Run("press OfferPanel.accept");
		Wait(4);
		Assert.Equal(4321, Player.matter);
		Player.doubleAntimatter = 0;
		Run("call ShopMenu.CloudRestoreBt");
		Wait(0.1f);
		Assert.Equal(2, Player.doubleAntimatter);
		// A player without an e-mail gets the GPG offer instead of a cloud load.
		StartAs("nobody");
		Environment.SetEnvironmentVariable("STUB_EMAIL", null);
		Start();
		Run("call HomeMenu.CloudLoadBt");
		Run("press OfferPanel.accept");
		Assert.Equal(C.Offer.GPG, PlayAd.offer);
	}

	[Fact]
	public void J21_LeaderboardShowsTwoPlayers()
	{
		StartServer();
		StartAs("ann");
		Player.name = "Ann";
		Controller.buildings[0].owned = 5;
		Run("call Database.Store");
		Wait(0.1f);
		Run("call Database.Leaderboard");
		Wait(0.1f);
		StartAs("bob");
		Player.name = "Bob";
		Controller.buildings[0].owned = 9;
		Run("call Database.Store");
		Wait(0.1f);
		// After ten more seconds the rank info shows Bob at 1, his 9 ahead of Ann's 5.
		Wait(10);
		Assert.Equal(C.GetString("Worldrank") + ":\n1", IngameMenu.s.rankInfo.text);
		Run("call LeaderboardPanel.Show");
		Wait(0.1f);
		Assert.Equal(new[] { "Bob", "Ann" }, LeaderboardPanel.s.nameTxts.Take(2).Select(t => t.text));
		Run("call LeaderboardPanel.TopTenBt");
		Wait(0.1f);
		Assert.Equal(new[] { "9", "5" }, LeaderboardPanel.s.scoreTxts.Take(2).Select(t => t.text));
		Assert.True(LeaderboardPanel.s.list.activeSelf);
		Run("call LeaderboardPanel.Close");
		Run("call LeaderboardPanel.Show");
		Assert.True(LeaderboardPanel.s.topTenBt.interactable);
	}

	[Fact]
	public void J22_CreateAGuildOnceAndListTheGuilds()
	{
		StartServer();
		StartAs("guild");
		Player.darkmatter = 1000;
		Run("call NamePanel.CreateGuildBt");
		Run("type NamePanel.nameField Stars");
		Run("call NamePanel.AcceptName");
		Wait(0.1f);
		// Creating the guild costs 500; a second try with the same name costs nothing, and the
		// list still holds one guild.
		Assert.Equal(500, Player.darkmatter);
		Run("call NamePanel.CreateGuildBt");
		Run("type NamePanel.nameField Stars");
		Run("call NamePanel.AcceptName");
		Wait(0.1f);
		Assert.Equal(500, Player.darkmatter);
		Run("call GuildMenu.FindGuildBt");
		Wait(0.1f);
		Assert.Equal(new[] { "Stars" }, GuildMenu.s.guildsTF.Cast<Transform>().Where(t => t.gameObject.activeSelf)
			.Select(t => t.GetComponent<GuildPanel>().guildName.text));
	}

	[Fact]
	public void J26_FeedbackMailArrives()
	{
		Start("mailer@example.com");
		// Eight characters of a new GUID make the text unique to this run, so an older mail can't
		// match.
		string text = "Feedback " + Guid.NewGuid().ToString("N").Substring(0, 8);
		Run("call Feedback.FeedbackBt");
		Run("type Feedback.inputField " + text);
		Run("call Feedback.MailBt");
		Assert.Equal("Mail sent", Get<Feedback>("Feedback").mailBtTxt.text);
		string mail = MailWith("Feedback");
		Assert.Contains(text, mail);
		Assert.Contains("Email: mailer@example.com", mail);
	}

	[Fact]
	public void J27_AnExceptionInAScriptIsMailed()
	{
		Start();
		// Nulling the first building's object makes a script throw during play, and that exception
		// is mailed.
		Controller.buildings[0].GO = null;
		Wait(0.1f);
		Assert.Contains("NullReferenceException", MailWith("Exception"));
	}
}
