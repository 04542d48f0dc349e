// Stands in for the cross-marketing web service CrossMarketingManager posts to: a small HTTP server
// on 127.0.0.1 (free port) that answers the POST (form field game_id) with a JSON promotion and
// serves the promotion's image, a tiny PNG made here.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class CrossMarketingServer
{
    public const string MarketUrl = "market://details?id=com.example.promoted";

    HttpListener listener;
    string baseUrl;

    // The address CrossMarketingManager.GetDataURL should be set to, e.g. http://127.0.0.1:PORT/get_url.
    public string Url
    {
        get { return baseUrl + "/get_url"; }
    }

    public string ImageUrl
    {
        get { return baseUrl + "/img.png"; }
    }

    public void Start()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        baseUrl = "http://127.0.0.1:" + port;
        listener = new HttpListener();
        listener.Prefixes.Add(baseUrl + "/");
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop()
    {
        if (listener != null)
        {
            listener.Close();
            listener = null;
        }
    }

    async Task Serve()
    {
        HttpListener current = listener;
        while (current.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await current.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception)
            {
                context.Response.Abort();
            }
        }
    }

    void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        byte[] body;
        if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/get_url")
        {
            string form = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            if (!form.Contains("game_id="))
            {
                response.StatusCode = 400;
                body = Encoding.UTF8.GetBytes("missing game_id");
            }
            else
            {
                response.ContentType = "application/json";
                body = Encoding.UTF8.GetBytes("{\"game_img\": \"" + ImageUrl + "\", \"game_android_url\": \"" + MarketUrl + "\"}");
            }
        }
        else if (request.HttpMethod == "GET" && request.Url.AbsolutePath == "/img.png")
        {
            response.ContentType = "image/png";
            body = MakePng(4, 4);
        }
        else
        {
            response.StatusCode = 404;
            body = new byte[0];
        }
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }

    // A plain-coloured RGB PNG of the given size.
    static byte[] MakePng(int width, int height)
    {
        MemoryStream raw = new MemoryStream();
        for (int y = 0; y < height; y++)
        {
            raw.WriteByte(0);
            for (int x = 0; x < width; x++)
            {
                raw.Write(new byte[] { 240, 120, 160 }, 0, 3);
            }
        }
        MemoryStream packed = new MemoryStream();
        using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
        {
            raw.WriteTo(z);
        }
        MemoryStream png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
        byte[] header = new byte[13];
        WriteBigEndian(header, 0, (uint)width);
        WriteBigEndian(header, 4, (uint)height);
        header[8] = 8;  // bit depth
        header[9] = 2;  // colour type RGB
        WriteChunk(png, "IHDR", header);
        WriteChunk(png, "IDAT", packed.ToArray());
        WriteChunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void WriteChunk(MemoryStream png, string type, byte[] data)
    {
        byte[] chunk = new byte[data.Length + 12];
        WriteBigEndian(chunk, 0, (uint)data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
        data.CopyTo(chunk, 8);
        uint crc = 0xFFFFFFFF;
        for (int i = 4; i < data.Length + 8; i++)
        {
            crc ^= chunk[i];
            for (int k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
        }
        WriteBigEndian(chunk, data.Length + 8, ~crc);
        png.Write(chunk, 0, chunk.Length);
    }

    static void WriteBigEndian(byte[] buffer, int offset, uint value)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }
}
