/*
 * Runs a local WireMock server that proxies requests to an upstream site and saves the recorded
 * traffic as mappings, then after a key press stops it and prints the logged requests with their
 * response status codes.
 */
using System;
using WireMock.Server;
using WireMock.Settings;

namespace MockLatest
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                Mock.Start();
            }
            catch(Exception e)
            {
                // The message is printed before the exception is rethrown and ends the program.
                Console.WriteLine(e.Message);
                throw e;
            }
        }
    }

    public static class Mock
    {
        public static void Start()
        {
            string url = "http://localhost:1111/";
            WireMockServer server = WireMockServer.Start(new WireMockServerSettings
            {
                Urls = new[] { url },
                StartAdminInterface = true,
                ReadStaticMappings=true,

                ProxyAndRecordSettings = new ProxyAndRecordSettings()
                {
                    Url = Environment.GetEnvironmentVariable("PROXY_URL") ?? "http://www.retailer.example/en-us/",
                    SaveMapping = true,
                }
            });

            Console.WriteLine("Started the server with {0}", url);
            Console.WriteLine("Press any key to stop the server");
            // Blocks here, so the server keeps serving and recording until a key is pressed.
            Console.ReadKey();
            server.Stop();
            Console.WriteLine("Displaying all requests");
            // Read after Stop, so it lists the requests logged while the server ran.
            foreach (var entry in server.LogEntries)
            {
                Console.WriteLine("{0} {1} {2}", entry.RequestMessage.Method, entry.RequestMessage.Url, entry.ResponseMessage.StatusCode);
            }
            Console.WriteLine("Press any key to stop the server");
            // Keeps the console open so the printed list can be read.
            Console.ReadKey();
        }
    }
}
