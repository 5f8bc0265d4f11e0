// Stand-ins for the licence server and the error-log server, which can't be reached from here.
// Both listen on 127.0.0.1 at the port given on the command line. The licence server always
// refuses; the error-log server prints the body of each logged package on a line of its own.
using System;
using System.IO;
using System.Net;
using System.Text;
using PluginUtils.ErrorLogging;
using SharedLicensing;
using Utils;

namespace Servers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
            listener.Start();
            Console.WriteLine($"Listening on http://127.0.0.1:{args[0]}/");

            while (true)
            {
                var context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string answer = "";
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/first_deployment_stage/myresource/":
                        answer = IO.Serialize(QueryResult.Error1, true);
                        break;
                    case "/prod/myresource/":
                        Console.WriteLine(IO.SafeDeserialize<ErrorPackage>(body, true, out _)?.body);
                        break;
                    default:
                        context.Response.StatusCode = 404;
                        break;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
