// Stand-in for the maker's update server (http://software.updates.example/...), which cannot be reached.
// It answers GET /build/latestbuild.php?prodcode=X with the latest build number of product X, read from
// updateserver.builds.txt beside it (lines "X=build"); an unknown product gets "0".
// Start: mono updateserver.exe [prefix], prefix "http://*:80/" by default.
namespace UpdateServer
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    class Program
    {
        static void Main(string[] args)
        {
            string builds = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "updateserver.builds.txt");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://*:80/");
            listener.Start();
            Console.WriteLine("listening on " + string.Join(" ", listener.Prefixes));
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string answer = "0";
                if (context.Request.Url.AbsolutePath == "/build/latestbuild.php")
                    answer = LatestBuild(builds, context.Request.QueryString["prodcode"]);
                else
                    context.Response.StatusCode = 404;
                Console.WriteLine(context.Request.Url + " -> " + answer);
                byte[] body = Encoding.ASCII.GetBytes(answer);
                context.Response.ContentType = "text/plain";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        static string LatestBuild(string builds, string product)
        {
            foreach (string line in File.ReadAllLines(builds))
            {
                string[] pair = line.Split('=');
                if (pair.Length == 2 && !line.StartsWith("#") && string.Equals(pair[0].Trim(), product, StringComparison.OrdinalIgnoreCase))
                    return pair[1].Trim();
            }
            return "0";
        }
    }
}
