/*
 * Tests the parser on its own, outside a Stage. Parse resets the host and the error log, builds a
 * fresh tvmlparser on a new GameObject and turns one script line into a Doit holding the event,
 * the command, the wait flag and the parameters. Get looks a parameter up by name and returns null
 * when the Doit lacks it.
 */
using UnityEngine;
using Xunit;

public class ParserTests
{
	static Doit Parse(string line)
	{
		Host.Reset();
		TError.ResetError();
		tvmlparser parser = new GameObject("p").AddComponent<tvmlparser>();
		parser.initialize();
		return parser.Parser(line);
	}

	static Parameter Get(Doit doit, string name)
	{
		return System.Array.Find(doit.parameter, p => p.name == name);
	}

	[Fact]
	public void PositionalAndNamedArgumentsFillTheirParameters()
	{
		// BOB and 1.5 fill name and x by position, and the trailing carriage return is accepted.
		Doit doit = Parse("character: position(BOB, 1.5, z=-2, posture=\"sit\")\r");
		Assert.Equal("character", doit.eventname);
		Assert.Equal("position", doit.commandname);
		Assert.Equal("BOB", Get(doit, "name").cval);
		Assert.Equal(1.5f, Get(doit, "x").fval);
		Assert.Equal(-2.0f, Get(doit, "z").fval);
		Assert.Equal("sit", Get(doit, "posture").cval);
		Assert.Equal(E_PARSER_PARAMETER_TYPE.EPPT_NUMBER, Get(doit, "x").type);
		Assert.Equal(E_PARSER_PARAMETER_TYPE.EPPT_STRING, Get(doit, "posture").type);
		// Without wait=yes the Doit does not wait.
		Assert.False(doit.wait);
	}

	[Fact]
	public void QuotedTextKeepsCommasAndParentheses()
	{
		Doit doit = Parse("character: talk(name=BOB, text=\"Well, (I think) so.\", wait=yes)");
		Assert.Equal("Well, (I think) so.", Get(doit, "text").cval);
		Assert.True(doit.wait);
		// For talk, wait=yes sets the flag and is not kept as a parameter.
		Assert.Null(Get(doit, "wait"));
	}

	[Fact]
	public void DefaultsAreMarkedAsSystemAndEveryReadParameterIsThere()
	{
		Doit doit = Parse("character: talk(BOB, hello, speed=2)");
		Assert.Equal(E_PARSER_PARAMETER_IS.EPPI_SCRIPT, Get(doit, "speed").pis);
		// Parameters missing from the line are filled with defaults marked EPPI_SYSTEM, such as
		// lipsync with 1.
		Assert.Equal(E_PARSER_PARAMETER_IS.EPPI_SYSTEM, Get(doit, "pitch").pis);
		Assert.Equal(E_PARSER_PARAMETER_IS.EPPI_SYSTEM, Get(doit, "dicid").pis);
		Assert.Equal(1.0f, Get(doit, "lipsync").fval);
		Doit twoshot = Parse("camera: twoshot(name=C, target1=A, target2=B, transition=immediate)");
		Assert.Equal("immediate", Get(twoshot, "transition").cval);
		Doit movie = Parse("movie: play(name=M, wait=yes)");
		// For movie play, wait stays a string parameter and defaults to no.
		Assert.Equal("yes", Get(movie, "wait").cval);
		Assert.Equal(1.0f, Get(Parse("movie: play(name=M)"), "repeat").fval);
		Assert.Equal("no", Get(Parse("movie: play(name=M)"), "wait").cval);
	}

	[Fact]
	public void UnknownCommandIsLoggedAndUnknownParameterPassedOver()
	{
		// A misspelt command gives null and is named in the error.
		Assert.Null(Parse("character: tlak(name=BOB)"));
		Assert.Contains("tlak", TError.GetError());
		Doit doit = Parse("direct: wait(tiem=3, time=2)");
		// The unknown parameter tiem is logged, and the rest of the line is still parsed.
		Assert.Equal(2.0f, Get(doit, "time").fval);
		Assert.Contains("tiem", TError.GetError());
		// A blank line gives null, as does a line with an unclosed quote.
		Assert.Null(Parse("   \r"));
		Assert.Null(Parse("direct: wait(time=\"2)"));
		Assert.Contains("unclosed", TError.GetError());
	}
}
