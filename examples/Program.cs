// Does the two hosts' part and no more: builds the host's input from a file and starts the module.
//   hosts servicehost <job.xml>   a serialized MergerJobParams, handed to MergerServiceHostInterface.Start
//   hosts rm <params.xml>         a remote manager parameter list, handed to MergerRMWrapper.ExecuteProcess
using System;
using System.IO;
using TORLATIX.ValvaRia.Merger;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 2 || (args[0] != "servicehost" && args[0] != "rm"))
        {
            Console.Error.WriteLine("usage: hosts servicehost <job.xml> | hosts rm <params.xml>");
            return 2;
        }
        string xml = File.ReadAllText(args[1]);
        if (args[0] == "servicehost")
        {
            var host = new MergerServiceHostInterface();
            bool ok = host.Start(new object[] { xml });
            Console.WriteLine("Start: " + ok);
            if (!ok) Console.WriteLine($"Error: {host.Error?.Message}{Environment.NewLine}Stage: {host.Line}");
            return ok ? 0 : 1;
        }
        var wrapper = new MergerRMWrapper();
        bool failed = false;
        wrapper.Initialized += (sender, id) => Console.WriteLine("Initialized " + id);
        wrapper.ProcessExecuted += (sender, message) => Console.WriteLine("Executed " + message);
        wrapper.Failed += (sender, message) => { failed = true; Console.WriteLine("Failed " + message); };
        wrapper.ExecuteProcess(xml);
        return failed ? 1 : 0;
    }
}
