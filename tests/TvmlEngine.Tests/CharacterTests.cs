/*
 * Checks how character lines cast, place, show, delete and load models, reading the results from
 * the character database and the scene dump. Data points at the shared test folder that holds the
 * bob model and its XML properties. Cast opens that model and casts BOB from it, and other test
 * classes reuse both. The loading tests also cover a failed first open, a German culture, a bad
 * property value, and loading from Resources and over a local HTTP server.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

public class CharacterTests
{
	/// <summary>
	/// Taken relative to Application.dataPath, one level up and into tests/data.
	/// </summary>
	public static readonly string Data = Application.dataPath + "/../tests/data";
	public const string Cast = "character: openmodel(model=bob, filename=bob)\ncharacter: casting(name=BOB, model=bob)\n";

	static TCharacter Character(string name)
	{
		return tvmlengine.characterdb.getCharacterByname(name);
	}

	[Fact]
	public void CastingPutsEachCharacterUnderItsOwnParentAndSkipsAModelNeverOpened()
	{
		Stage s = new Stage(Cast + "character: casting(name=ANN, model=bob)\ncharacter: casting(name=ZED, model=nobody)\n", Data);
		s.RunToEnd();
		// ZED's model was never opened, so only BOB and ANN are counted and ZED is not found.
		Assert.Equal(2, tvmlengine.characterdb.numchar);
		Assert.Null(Character("ZED"));
		// Each character's transform hangs under a parent object named after the character.
		Assert.Equal("BOB", Character("BOB").transform.parent.name);
		Assert.Equal("ANN", Character("ANN").transform.parent.name);
		Assert.Contains("        neck [active] pos=(0.00, 1.50, 0.00)", Host.DumpScene());
	}

	[Fact]
	public void PositionPlacesTheParentObject()
	{
		Stage s = new Stage(Cast + "character: position(name=BOB, x=1, y=0, z=-2, ry=90, scale=1.2)\n", Data);
		s.RunToEnd();
		// The scale of 1.2 is applied to all three axes of the parent.
		Assert.Contains("BOB [active] pos=(1.00, 0.00, -2.00) rot=(0.00, 90.00, 0.00) scale=(1.20, 1.20, 1.20)", Host.DumpScene());
	}

	[Fact]
	public void VisibleSwitchesTheRenderersOffAndOn()
	{
		Stage s = new Stage(Cast + "character: visible(name=BOB, switch=off)\ndirect: wait(time=1)\ncharacter: visible(name=BOB, switch=on)\n", Data);
		// At 0.8 s the one-second wait has not ended, so the renderers are still off.
		s.Run(0.8f);
		Assert.Contains("Renderer disabled", Host.DumpScene());
		s.RunToEnd();
		Assert.Contains("Renderer enabled", Host.DumpScene());
	}

	[Fact]
	public void DeleteRemovesTheCharacterAndLaterLinesDoNothing()
	{
		// The position line after delete names a character that is gone; it must change nothing
		// and log no error.
		Stage s = new Stage(Cast + "character: casting(name=ANN, model=bob)\ncharacter: delete(name=ANN)\ncharacter: position(name=ANN, x=5)\n", Data);
		s.RunToEnd();
		Assert.Null(Character("ANN"));
		Assert.DoesNotContain("ANN", Host.DumpScene());
		Assert.Equal("", s.Engine.getErrorMessage());
	}

	[Fact]
	public void PropertyXmlMapsJointsToBonesByNameAndFillsBobmaryDefaults()
	{
		Stage s = new Stage(Cast, Data);
		s.RunToEnd();
		TCharacter bob = Character("BOB");
		// Head resolves to the bone named head, while a joint with no bone gives null.
		Assert.Equal("head", bob.getBone(E_NODE.Head).name);
		Assert.Null(bob.getBone(E_NODE.Tongue));
		Assert.Equal(0.5f, (float)bob.model.bobmaryparam["walk_stride"]);
		Assert.Equal(0.081f, (float)bob.model.bobmaryparam["walk_raise"]);
	}

	[Fact]
	public void AModelLoadsWithItsPropertiesAfterAFailedLoadOfItsNameInAnyCultureAndPastABadValue()
	{
		// A temporary copy of the data lets the test append a walk_raise item with the non-numeric
		// value high, leaving the shared files untouched.
		string dir = Directory.CreateTempSubdirectory().FullName;
		File.Copy(Data + "/bob.unity3d", dir + "/bob.unity3d");
		File.WriteAllText(dir + "/bob.xml", File.ReadAllText(Data + "/bob.xml").Replace("</Bobmary>", "<item name=\"walk_raise\">high</item></Bobmary>"));
		CultureInfo culture = CultureInfo.CurrentCulture;
		// German culture writes decimals with a comma, so 0.5 and 0.081 come out right only if the
		// XML numbers are parsed independently of the current culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			// The first openmodel names a file that does not exist; the second, from Cast, must
			// still load bob under the same model name.
			Stage s = new Stage("character: openmodel(model=bob, filename=nobody)\n" + Cast, dir);
			s.RunToEnd();
			Assert.True(tvmlengine.characterdb.getStatusAddModel());
			TCharacter bob = Character("BOB");
			Assert.Equal("head", bob.getBone(E_NODE.Head).name);
			Assert.Equal(0.5f, (float)bob.model.bobmaryparam["walk_stride"]);
			// The bad value is reported in the error message, and walk_raise keeps 0.081.
			Assert.Equal(0.081f, (float)bob.model.bobmaryparam["walk_raise"]);
			Assert.Contains("high", s.Engine.getErrorMessage());
		} finally {
			// Restores the culture even when an assertion fails, so the tests that follow run
			// unaffected.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void TheModelLoadsAlikeFromResourcesAndOverHttp()
	{
		// Copies the model into Resources as TestBob, so that a filename without a path can load
		// from there.
		string res = Application.dataPath + "/Resources/TestBob";
		File.Copy(Data + "/bob.unity3d", res + ".prefab", true);
		File.Copy(Data + "/bob.xml", res + ".xml", true);
		HttpListener server = new HttpListener();
		// A random port from 20000 to 39999 lowers the chance of clashing with another listener.
		int port = new System.Random().Next(20000, 40000);
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		// Answers each request with the file in the data folder at the URL's path, so /bob reads
		// the bob files; the loop ends when Stop makes GetContext throw.
		Thread serve = new Thread(() => {
			try {
				while (true) {
					HttpListenerContext c = server.GetContext();
					byte[] body = File.ReadAllBytes(Data + c.Request.Url.AbsolutePath);
					c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				}
			} catch (Exception) {
			}
		});
		serve.Start();
		try {
			Stage s = new Stage("character: openmodel(model=r, filename=TestBob)\ncharacter: casting(name=R, model=r)\n"
				+ "character: openmodel(model=h, filename=http://127.0.0.1:" + port + "/bob)\ncharacter: casting(name=H, model=h)\n");
			// Steps frames by hand, sleeping between them so the HTTP thread has time to answer,
			// for at most 3000 frames or until the engine stops playing.
			for (int i = 0; i < 3000 && s.Engine.getStatusPlay(); i++) {
				Host.RunFrame(Stage.Step);
				Thread.Sleep(1);
			}
			Assert.Equal("head", Character("R").getBone(E_NODE.Head).name);
			Assert.Equal("head", Character("H").getBone(E_NODE.Head).name);
		} finally {
			// Stopping the server also ends the serving thread; the copies in Resources are then
			// removed.
			server.Stop();
			File.Delete(res + ".prefab");
			File.Delete(res + ".xml");
		}
	}
}
