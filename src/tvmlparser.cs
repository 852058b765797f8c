/*
 * Turns one line of script into a Doit holding the event, the command, a wait flag and one
 * Parameter for each parameter the command takes. initialize expands commandtable into a
 * dictionary from "event.command" to parameter templates, putting the event's "event.*" parameters
 * first; Parser builds it on first use if nobody has. Parser checks the "event: command" head,
 * looks up the template, splits the bracketed arguments with SplitArguments, copies the defaults
 * and overwrites them with script values. Values from the script are marked EPPI_SCRIPT and
 * defaults EPPI_SYSTEM, so the engine can tell a given value from a default, and MakeParameter
 * gives each both its text and a number.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Reads one script line, event: command(arg, arg, ...), into a Doit. An argument is name=value,
/// or a value alone that takes the next parameter in the command's order. A value is a number,
/// a bare word or a double-quoted string.
/// </summary>
public class tvmlparser : MonoBehaviour
{
	/// <summary>
	/// Every command the engine dispatches, with every parameter it reads and its default. An
	/// "event.*" row names parameters that every command of that event reads; they come first.
	/// A negative speed, frequency or time is replaced by the engine or the motion's own default.
	/// </summary>
	static readonly string[] commandtable = {
		"character.openmodel", "model=,filename=",
		"character.casting", "name=,model=",
		"character.position", "name=,x=0,y=0,z=0,rx=0,ry=0,rz=0,scale=1,posture=",
		"character.visible", "name=,switch=on",
		"character.talk", "name=,text=,lipsync=1,caption=,speed=1,pitch=1,intonation=1,volume=1,param0=0,paramtype=,texttype=0,voicequality=-1,styleid=-1,lpause=-1,mpause=-1,spause=-1,npause=-1,dicid=",
		"character.wait_talk", "name=",
		"character.gaze", "name=,rx=0,ry=0,rz=0,type=servo,speed=-1",
		"character.wait_gaze", "name=",
		"character.action", "name=,action=,layer=0,wrapmode=once,speed=-1,degree=1",
		"character.wait_action", "name=",
		"character.shake", "name=,switch=on,degree=1",
		"character.swing", "name=,switch=on,degree=1,speed=-1,type=",
		"character.openmouth", "name=,switch=on,degree=1,speed=-1",
		"character.wait_openmouth", "name=",
		"character.turn", "name=,d=0,speed=-1,type=servo,mode=",
		"character.wait_turn", "name=",
		"character.tumble", "name=,rx=0,rz=0,speed=-1",
		"character.wait_tumble", "name=",
		"character.bow", "name=,speed=-1,level=1,type=servo",
		"character.wait_bow", "name=",
		"character.expression", "name=,type=neutral,degree=1,speed=-1",
		"character.wait_expression", "name=",
		"character.setvoice", "name=,voicetype=NoTTS,adjlevel=1,adjlpf=0.8,speed=1,pitch=1,intonation=1,volume=1,param0=0,param1=0,param2=0,paramtype=,voicequality=-1,styleid=-1,lpause=-1,mpause=-1,spause=-1,npause=-1,dicid=",
		"character.talkfile", "name=,filename=,lipsync=1,caption=",
		"character.look", "name=,target=camera,speed=-1,type=servo,track=on",
		"character.wait_look", "name=",
		"character.walk", "name=,x=0,y=0,z=0,step=0,speed=-1,stride=0,raise=0,updown=0,bodyswing=0,headswing=0,armswing=0,waistlevel=0",
		"character.wait_walk", "name=",
		"character.step", "name=,x=0,y=0,z=0,speed=-1,raise=0,type=,updown=0,bodyswing=0,headswing=0,armswing=0,waistlevel=0",
		"character.wait_step", "name=",
		"character.stop", "name=,speed=-1",
		"character.wait_stop", "name=",
		"character.sit", "name=,speed=-1,hiplevel=0,hipposition=0",
		"character.wait_sit", "name=",
		"character.stand", "name=,speed=-1",
		"character.wait_stand", "name=",
		"character.jump", "name=,x=0,y=0,z=0,d=0,height=0.3,speed=-1,spin=0,mode=",
		"character.wait_jump", "name=",
		"character.pose", "name=,pose=,speed=-1,type=servo",
		"character.wait_pose", "name=",
		"character.definepose", "name=,pose=,joint=,rx=0,ry=0,rz=0,mx=0,my=0,mz=0,relative=off",
		"character.sequencepose", "name=,sequencepose=,speed=-1",
		"character.wait_sequencepose", "name=",
		"character.definesequencepose", "name=,sequencepose=,pose=,speed=-1,type=servo",
		"character.openmocap", "motion=,filename=",
		"character.mocap", "name=,motion=,preresettime=0,resettime=0,stopmode=,yscale=1,xzscale=1,speed=-1,repeat=1,from=0,to=0,ydiff=off,jointignored=",
		"character.wait_mocap", "name=",
		"character.blink", "name=,switch=on,frequency=-1",
		"character.gesture", "name=,switch=on,type=,speed=-1,degree=1",
		"character.move", "name=,x=0,y=0,z=0,rx=0,ry=0,rz=0,type=uniform,vx=0,vy=0,vz=0,v0=0,ylevel=0,bounce=0,gravity=9.8,speed=-1",
		"character.wait_move", "name=",
		"character.autogesture", "name=,switch=on,type=",
		"character.delete", "name=",
		"camera.position", "name=,x=0,y=0,z=0,rx=0,ry=0,rz=0,vangle=50",
		"camera.switch", "name=",
		"camera.move", "name=,x=0,y=0,z=0,rx=0,ry=0,rz=0,speed=-1,vangle=50,type=servo,transition=continuous",
		"camera.wait_move", "name=",
		"camera.stop", "name=",
		"camera.closeup", "name=,target=,speed=-1,dolly=on,track=on,type=servo,transition=continuous,adjx=0,adjy=0,adjz=0,adjrx=0,adjry=0,adjrz=0,adjvangle=0,adjpan=0,adjtilt=0,adjzoom=0",
		"camera.wait_closeup", "name=",
		"camera.twoshot", "name=,target1=,target2=,speed=-1,dolly=on,track=on,type=servo,transition=continuous,adjx=0,adjy=0,adjz=0,adjrx=0,adjry=0,adjrz=0,adjvangle=0,adjpan=0,adjtilt=0,adjzoom=0",
		"camera.wait_twoshot", "name=",
		"camera.catch", "name=,target=,dolly=on,speed=-1,track=on,adjx=0,adjy=0,adjz=0,adjrx=0,adjry=0,adjrz=0,adjvangle=0",
		"camera.wait_catch", "name=",
		"camera.revolve", "name=,target=,speed=-1,x=0,y=0,z=0,ry=360",
		"camera.wait_revolve", "name=",
		"camera.editcamera", "name=,mode=perspective,size=5,nearClipPlane=0.3,farClipPlane=1000",
		"camera.autoswitching", "switch=on",
		"camera.delete", "name=",
		"light.*", "name=",
		"light.point", "x=0,y=0,z=0,r=1,g=1,b=1,constant=1,linear=0,quadratic=0,intensity=1,range=10",
		"light.flat", "x=0,y=0,z=0,r=1,g=1,b=1,vx=0,vy=-1,vz=0,intensity=1",
		"light.spot", "x=0,y=0,z=0,r=1,g=1,b=1,vx=0,vy=-1,vz=0,constant=1,linear=0,quadratic=0,intensity=1,spotangle=30",
		"light.ambient", "r=0.2,g=0.2,b=0.2",
		"light.switch", "switch=on",
		"light.delete", "",
		"set.*", "name=",
		"set.openmodel", "filename=",
		"set.position", "x=0,y=0,z=0",
		"set.action", "action=,speed=-1",
		"set.wait_action", "",
		"set.change", "",
		"prop.openmodel", "name=,filename=",
		"prop.openimageplate", "name=,filename=,hsize=1,vsize=1,aspect=",
		"prop.openmovieplate", "name=,moviename=,hsize=1,vsize=1",
		"prop.openwebcamplate", "name=,hsize=1,vsize=1,devicename=",
		"prop.openanimationplate", "name=,jsonfile=,hsize=1,vsize=1,fps=30,aspect=",
		"prop.animationplay", "name=,switch=on",
		"prop.position", "name=,x=0,y=0,z=0,rx=0,ry=0,rz=0,scale=1",
		"prop.visible", "name=,switch=on",
		"prop.action", "name=,action=",
		"prop.wait_action", "name=",
		"prop.attach", "name=,target=,joint=,switch=on,x=0,y=0,z=0,rx=0,ry=0,rz=0,scale=1",
		"prop.move", "name=,x=0,y=0,z=0,rx=0,ry=0,rz=0,scale=1,tspeed=-1,rspeed=-1,sspeed=-1",
		"prop.wait_move", "name=",
		"prop.delete", "name=",
		"prop.attachurl", "name=,url=",
		"sound.open", "name=,filename=",
		"sound.play", "name=,from=0,to=0,repeat=1",
		"sound.wait_play", "name=",
		"sound.stop", "name=",
		"sound.delete", "name=",
		"sound.pause", "name=",
		"sound.resume", "name=",
		"sound.goto", "name=,time=0",
		"sound.fade", "name=,level=off,speed=1",
		"sound.wait_fade", "name=",
		"sound.level", "name=,level=on",
		"drawing.openbase", "name=,x=0%,y=0%,refmode=,height=100%,width=100%,layer=0,color=#ffffff",
		"drawing.settext", "name=,text=,parent=,x=0%,y=0%,refmode=,height=10%,width=100%,align=center,overtext=,language=,basecolor=#ffffff,halftone=off",
		"drawing.setimage", "name=,filename=,parent=,x=0%,y=0%,refmode=,height=100%,width=100%,align=center,aspect=",
		"drawing.display", "name=,switch=on",
		"drawing.move", "name=,x=0%,y=0%,speed=-1",
		"drawing.wait_move", "name=",
		"drawing.stop", "name=",
		"drawing.fade", "name=,transparent=100%,speed=-1",
		"drawing.wait_fade", "name=",
		"drawing.delete", "name=",
		"direct.wait", "time=-1",
		"direct.reset", "",
		"direct.end", "",
		"direct.skipscript", "switch=on",
		"direct.setcaption", "switch=on,displaytime=1,color=#ffffff,font=$,fontsize=10%,x=0%,y=-45%,height=50%,width=95%,border=off,borderwidth=0,bordercolor=#000000",
		"direct.captionout", "",
		"cgenv.bgcolor", "r=0,g=0,b=0",
		"super.on", "x=0,y=0,text=",
		"super.off", "",
		"movie.*", "name=",
		"movie.open", "filename=",
		"movie.play", "wait=no,repeat=1",
		"movie.wait_play", "",
		"movie.pause", "",
		"movie.stop", "",
		"movie.resume", "",
		"webcam.*", "name=",
		"webcam.play", "",
		"webcam.pause", "",
		"webcam.stop", "",
		"webcam.resume", "",
		"developper.runmethod", "name=,method=",
	};

	/// <summary>
	/// Templates are shared by all lines; Parser copies them and never changes them.
	/// </summary>
	Dictionary<string, Parameter[]> commands;

	/// <summary>
	/// Builds the command table: "event.command" to its parameters, each holding its default.
	/// </summary>
	public void initialize()
	{
		Dictionary<string, string> common = new Dictionary<string, string>();
		// A first pass collects the "event.*" rows so their parameters apply however the table
		// rows are ordered; the key is the text before the dot, such as "movie".
		for(int i=0; i<commandtable.Length; i+=2){
			if(commandtable[i].EndsWith(".*")){ common[commandtable[i].Split('.')[0]] = commandtable[i+1]; }
		}
		commands = new Dictionary<string, Parameter[]>();
		for(int i=0; i<commandtable.Length; i+=2){
			string key = commandtable[i];
			// The star rows are not commands themselves.
			if(key.EndsWith(".*")){ continue; }
			string list;
			common.TryGetValue(key.Split('.')[0], out list);
			// "movie.play" becomes "name=" + "," + "wait=no,repeat=1", giving name, wait and
			// repeat in that order; with no star row the list starts with a comma.
			list = (list ?? "") + "," + commandtable[i+1];
			List<Parameter> ps = new List<Parameter>();
			// RemoveEmptyEntries drops the leading comma and empty lists, so "light.delete" gets
			// only name.
			foreach(string item in list.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)){
				int eq = item.IndexOf('=');
				// The name is the text before the first '=' and the default the rest, so "x=0%"
				// defaults to "0%" and "name=" to an empty string.
				ps.Add(MakeParameter(item.Substring(0, eq), item.Substring(eq+1), false, E_PARSER_PARAMETER_IS.EPPI_SYSTEM));
			}
			commands[key] = ps.ToArray();
		}
	}

	/// <summary>
	/// Returns null for a blank line, and for a line it cannot read after logging it. An unknown
	/// argument is logged and passed over.
	/// </summary>
	public Doit Parser(string line)
	{
		// Builds the table on first use when initialize was not called.
		if(commands == null){ initialize(); }
		if(line == null){ return null; }
		// Trimmed, freed of a leading byte order mark, then trimmed again for blanks that stood
		// after the mark.
		line = line.Trim().TrimStart('\uFEFF').Trim();
		if(line == ""){ return null; }

		int colon = line.IndexOf(':');
		int open = line.IndexOf('(');
		// The colon must come before any '(': "camera: move(x=1)" passes, "f(a:b)" does not, and a
		// line with no '(' such as "direct: end" is a command with no arguments.
		if(colon < 0 || (open >= 0 && open < colon)){
			TError.Log("Cannot read the line: no \"event: command\"");
			return null;
		}
		string eventname = line.Substring(0, colon).Trim().ToLowerInvariant();
		// Both names are lowercased, so "Camera: Move" matches the table.
		string commandname = (open < 0 ? line.Substring(colon+1) : line.Substring(colon+1, open-colon-1)).Trim().ToLowerInvariant();
		if(!IsWord(eventname) || !IsWord(commandname)){
			TError.Log("Cannot read the line: bad event or command name");
			return null;
		}
		Parameter[] template;
		if(!commands.TryGetValue(eventname + "." + commandname, out template)){
			// Only picks the message: an unknown command of a known event or an unknown event.
			bool knownevent = false;
			foreach(string key in commands.Keys){
				if(key.StartsWith(eventname + ".")){ knownevent = true; break; }
			}
			TError.Log(knownevent ? "Unknown command " + eventname + ": " + commandname : "Unknown event " + eventname);
			return null;
		}

		List<string> args = new List<string>();
		// Without '(' there are no arguments and every parameter keeps its default.
		if(open >= 0 && !SplitArguments(line, open, args)){ return null; }

		Doit doit = new Doit();
		doit.eventname = eventname;
		doit.commandname = commandname;
		doit.wait = false;
		doit.parameter = new Parameter[template.Length];
		// Fresh copies keep the shared template defaults unchanged from line to line.
		for(int i=0; i<template.Length; i++){
			doit.parameter[i] = MakeParameter(template[i].name, template[i].cval, false, E_PARSER_PARAMETER_IS.EPPI_SYSTEM);
		}

		for(int i=0; i<args.Count; i++){
			string arg = args[i];
			// An empty piece is skipped but still takes a position: in "(a,,b)" b fills the third
			// parameter.
			if(arg == ""){ continue; }
			int eq = NameEnd(arg);
			string name;
			string value;
			if(eq < 0){
				// Extra values alone are logged and passed over, and the rest of the line still
				// counts.
				if(i >= template.Length){
					TError.Log("Too many arguments for " + eventname + ": " + commandname + ", passed over: " + arg);
					continue;
				}
				// The position counts every argument, named ones too: for sound.play, "(s1,
				// repeat=2, 4)" puts 4 into to, the third parameter.
				name = template[i].name;
				value = arg;
			}else{
				name = arg.Substring(0, eq).Trim();
				value = arg.Substring(eq+1).Trim();
			}
			// Quotes are stripped only when they stand at both ends; a quoted "5" keeps the text 5
			// but counts as a string.
			bool quoted = value.Length >= 2 && value[0] == '"' && value[value.Length-1] == '"';
			if(quoted){ value = value.Substring(1, value.Length-2); }

			// Names match regardless of case, and the parameter keeps the table's spelling.
			int pos = Array.FindIndex(doit.parameter, p => string.Equals(p.name, name, StringComparison.OrdinalIgnoreCase));
			if(pos >= 0){
				doit.parameter[pos] = MakeParameter(doit.parameter[pos].name, value, quoted, E_PARSER_PARAMETER_IS.EPPI_SCRIPT);
			}
			// Any wait value but "no", in any case, turns waiting on; wait is taken even for
			// commands without a wait parameter, and it is not logged as unknown.
			if(string.Equals(name, "wait", StringComparison.OrdinalIgnoreCase)){
				doit.wait = !string.Equals(value, "no", StringComparison.OrdinalIgnoreCase);
			}else if(pos < 0){
				// An unknown name is logged and the line is still returned.
				TError.Log("Unknown parameter " + name + " for " + eventname + ": " + commandname + ", passed over");
			}
		}
		return doit;
	}

	static Parameter MakeParameter(string name, string value, bool quoted, E_PARSER_PARAMETER_IS pis)
	{
		Parameter p = new Parameter();
		p.name = name;
		p.cval = value;
		p.pis = pis;
		float f;
		// Invariant culture makes "0.8" read the same everywhere; NumberStyles.Float takes a sign
		// and an exponent, so "1e3" is 1000.
		bool number = float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
		p.fval = number ? f : 0.0f;
		// "0%" and "on" fail to parse, so they are strings with a number of 0.
		p.type = (number && !quoted) ? E_PARSER_PARAMETER_TYPE.EPPT_NUMBER : E_PARSER_PARAMETER_TYPE.EPPT_STRING;
		return p;
	}

	/// <summary>
	/// Splits what stands between the parentheses at the commas outside quotes. Only blanks may
	/// follow the closing parenthesis.
	/// </summary>
	static bool SplitArguments(string line, int open, List<string> args)
	{
		StringBuilder sb = new StringBuilder();
		bool quote = false;
		int depth = 0;
		int i = open + 1;
		for( ; i<line.Length; i++){
			char c = line[i];
			// Quote marks are kept in the piece, so Parser can see and strip them later.
			if(c == '"'){ quote = !quote; }
			else if(!quote && c == '('){ depth++; }
			else if(!quote && c == ')'){
				// The depth count lets nested parentheses pass as text, so only the matching ')'
				// ends the list and leaves i on it.
				if(depth == 0){ break; }
				depth--;
			}else if(!quote && c == ','){
				args.Add(sb.ToString().Trim());
				sb.Length = 0;
				continue;
			}
			sb.Append(c);
		}
		// An open quote, or a scan that ran off the end without a closing ')', rejects the whole
		// line.
		if(quote || i >= line.Length){
			TError.Log("Cannot read the line: " + (quote ? "unclosed quote" : "no closing \")\""));
			return false;
		}
		// Only blanks may follow, so "direct: end() x" is rejected.
		if(line.Substring(i+1).Trim() != ""){
			TError.Log("Cannot read the line: text after \")\"");
			return false;
		}
		string last = sb.ToString().Trim();
		// "()" gives no arguments at all, while "(a,)" gives a and an empty piece that Parser
		// skips.
		if(last != "" || args.Count > 0){ args.Add(last); }
		return true;
	}

	// Index of the '=' that ends a leading parameter name, or -1 for a value alone.
	static int NameEnd(string arg)
	{
		int eq = arg.IndexOf('=');
		// An argument starting with a quote is always a value, so "\"x=1\"" is not read as a name.
		if(eq <= 0 || arg[0] == '"'){ return -1; }
		// The text before '=' must be a word, so "1+1=2" is a value alone while text="x=1" is
		// named.
		return IsWord(arg.Substring(0, eq).Trim()) ? eq : -1;
	}

	static bool IsWord(string s)
	{
		if(s == ""){ return false; }
		foreach(char c in s){
			// char.IsLetterOrDigit accepts letters of any script, not only ASCII, and underscores
			// are allowed as in "wait_move".
			if(!char.IsLetterOrDigit(c) && c != '_'){ return false; }
		}
		return true;
	}
}
