using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using garviNo.Cornerstone.Utility;
using Xunit;

namespace Tests.Cornerstone
{
    public class UtilityTests
    {
        [Fact]
        public void DeflateAndZlibBuffersDecompress()
        {
            byte[] data = Encoding.UTF8.GetBytes(new string('a', 500) + "classroom");

            byte[] deflated = Compression.Compress(data);
            Assert.True(deflated.Length < data.Length);
            Assert.Equal(data, Compression.Decompress(deflated, data.Length));

            byte[] zlib = Ionic.Zlib.ZlibStream.CompressBuffer(data);
            Assert.Equal(data, Compression.DecompressZLib(zlib));
        }

        [Fact]
        public void SortedSetKeepsOrderAndRejectsDuplicates()
        {
            EISet<int> set = new EISet<int>();
            Assert.True(set.Add(5));
            set.UnionWith(new[] { 1, 9, 5 });
            Assert.False(set.Add(9));
            set.ExceptWith(new[] { 9 });

            Assert.Equal(new[] { 1, 5 }, set);
            Assert.True(set.IsSubsetOf(new[] { 1, 5, 7 }));
        }

        [Fact]
        public void ProducerQueueHandsOverAFullBufferInOrder()
        {
            ProducerConsumerQueue<int> queue = new ProducerConsumerQueue<int>(3);
            foreach (int i in new[] { 1, 2, 3 })
                queue.Enqueue(i);

            Assert.Equal(new[] { 1, 2, 3 }, queue.Dequeue());
            queue.Enqueue(4);
            Assert.Equal(new[] { 4 }, queue.Dequeue());
        }

        [Fact]
        public void TcpWebClientPostsThePayloadAndReturnsTheResponseBody()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task<string> server = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    byte[] buffer = new byte[4096];
                    string request = Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                    byte[] response = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 11\r\n\r\n<srs>ok</srs>");
                    stream.Write(response, 0, response.Length);
                    return request;
                }
            });

            string body = new TcpWebClient("127.0.0.1", port).UploadString("<ask/>");
            listener.Stop();

            Assert.Equal("<srs>ok</srs>", body);
            Assert.StartsWith("POST http://localhost:" + port + "/ HTTP/1.1", server.Result);
            Assert.Contains("Content-Length:8\r\n", server.Result);
            Assert.EndsWith("\r\n\r\n<ask/>\r\n", server.Result);
        }

        [Fact]
        public void CsvWriterQuotesOnlyFieldsThatNeedIt()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Score");
            table.Rows.Add("Lee, Ada", "9");
            table.Rows.Add("Say \"hi\"", "7");

            Assert.Equal("Name,Score\n\"Lee, Ada\",9\n\"Say \"\"hi\"\"\",7\n", new CsvWriter().WriteToString(table, true, false));
        }
    }
}
