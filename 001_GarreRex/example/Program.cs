/*
 * Places one phone call through SpeechOne from the command line: it connects, dials, speaks the
 * text, hangs up and disconnects. One AutoResetEvent shared by the handlers paces these steps. A
 * call event, a call control or an error releases the next wait, and each wait gives up after ten
 * seconds.
 */
using System;
using System.Threading;
using GarreRex;

// Places one call: dotnet run --project 001_GarreRex/example -- EMAIL KEY NUMBER LANGUAGE TEXT
if (args.Length < 5)
{
    Console.WriteLine("usage: EMAIL KEY NUMBER LANGUAGE TEXT");
    return 1;
}

// Each Set lets exactly one later WaitOne through and then resets. A Set that comes before the
// wait is kept until the wait, but several Sets in a row count as one.
var answered = new AutoResetEvent(false);
var speechOne = new SpeechOne(args[0], args[1]);
speechOne.onConnect += (client, e) => Console.WriteLine("onConnect");
speechOne.onDisconnect += (client, e) => Console.WriteLine("onDisconnect");
speechOne.onCallEvent += (client, e) => { Console.WriteLine("onCallEvent " + e.getEvent()); answered.Set(); };
speechOne.onCallControl += (client, e) => { Console.WriteLine("onCallControl " + e.getControl()); answered.Set(); };
speechOne.onTranscription += (client, e) => Console.WriteLine("onTranscription " + e.getTranscription());
speechOne.onError += (client, e) => { Console.WriteLine("onError " + e.getData()); answered.Set(); };
speechOne.onLogMessage += (client, message) => Console.WriteLine("onLogMessage " + message);

speechOne.connect();
// A failed connect exits with 1 before any call command is sent.
if (!speechOne.isOpen())
{
    return 1;
}
speechOne.remoteMicrophone.dial(args[2], args[3]);
// A timeout does not stop the run: WaitOne just returns false and the next step is sent anyway.
answered.WaitOne(TimeSpan.FromSeconds(10));
// args[3] serves both as the dialling language and as the language of the spoken text.
speechOne.remoteMicrophone.playText(args[4], args[3]);
answered.WaitOne(TimeSpan.FromSeconds(10));
speechOne.remoteMicrophone.endCall();
answered.WaitOne(TimeSpan.FromSeconds(10));
speechOne.disconnect();
return 0;
