/*
 * Checks that XModemData.Fill cuts a file into 132-byte XModem frames: a 0x01 header, the block
 * number and its complement, 128 data bytes padded with 0x1A, and an 8-bit sum checksum.
 */
using System.IO;
using System.Linq;
using Ralnovex.Battery;
using Xunit;

namespace BmsUpdate.Tests
{
    public class XModemTests
    {
        [Fact]
        public void FillFramesTheFileWithPaddingAndSumChecksum()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, Enumerable.Range(0, 300).Select(i => (byte) i).ToArray());
                XModemData data = new XModemData();
                data.Fill(path);
                // 300 bytes are 128 + 128 + 44, so there are three frames.
                Assert.Equal(3, data.Xmodem.Length);
                byte[] first = data.Xmodem[0].Frame;
                Assert.Equal(132, first.Length);
                Assert.Equal(new byte[] { 0x01, 1, 254 }, first.Take(3));
                // The sum of 0 through 127 is 8128, and its low byte is 192.
                Assert.Equal((byte) (Enumerable.Range(0, 128).Sum() & 0xFF), first[131]);
                byte[] last = data.Xmodem[2].Frame;
                Assert.Equal(new byte[] { 3, 252 }, last.Skip(1).Take(2));
                // The third frame's first data byte is the file's byte 256, stored as (byte)256,
                // which is 0.
                Assert.Equal((byte) 0, last[3]);      // the file's byte 256
                Assert.All(last.Skip(3 + 44).Take(128 - 44), b => Assert.Equal(0x1A, b));

                // a length that is a multiple of 128 ends with a frame of padding only
                File.WriteAllBytes(path, new byte[256]);
                data.Fill(path);
                Assert.Equal(3, data.Xmodem.Length);
                Assert.All(data.Xmodem[2]._pktData, b => Assert.Equal(0x1A, b));
                // 128 × 0x1A = 3328, and its low byte is 0.
                Assert.Equal((byte) (128 * 0x1A & 0xFF), data.Xmodem[2].chksum);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
