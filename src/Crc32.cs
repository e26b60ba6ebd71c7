/*
 * Computes 32-bit CRC checksums over streams, files, strings and byte arrays, all through the same
 * table-driven byte update. Each byte shifts the running value right by eight bits and XORs in a
 * table entry chosen by the low byte mixed with the input byte. The value starts at all ones and
 * is XORed with all ones at the end. StartByteCRC, AddByteCRC and EndByteCRC share one instance
 * field, so they run in that order and one instance holds one incremental sum at a time.
 */
using System;
using System.IO;
using System.Text;

namespace SYTAREX.Services
{
    /// <summary>
    /// Utilitarios para obter CRC32
    /// </summary>
    public class crc32
    {
        /// <summary>
        /// Checks the whole stream from offset 0, whatever the current position; the position is
        /// set back afterwards.
        /// </summary>
        public long CRC(Stream st)
        {
            return CRC(st, 0, st.Length);
        }

        /// <summary>
        /// Throws if the range runs past the end of the stream, so every ReadByte in the loop
        /// returns a real byte rather than -1. The stream must support seeking, because Length and
        /// Position are read and Position is set.
        /// </summary>
        public long CRC(Stream st, long beginPosition, long length)
        {
            UInt64 crc = poly;
            Int64 pos = st.Position;
            long endPos = beginPosition + length;
            if (endPos > st.Length)
            {
                throw new Exception("Out of bounds. beginposition + length is greater than the length of the Stream");
            }
            try
            {
                st.Position = beginPosition;
                //finally we get down to work.
                byte crc8;
                // The buffer wrapper reads ahead from st, which is why the original position is
                // saved beforehand and set again after the loop.
                BufferedStream bs = new BufferedStream(st);
                for (long i = beginPosition; i < endPos; i++)
                {
                    crc8 = Convert.ToByte(bs.ReadByte());
                    // (crc & 0xFF) ^ crc8 always lies in 0..255, matching the 256-entry table, and
                    // the masked shift keeps crc within 32 bits.
                    crc = ((crc >> 8) & 0x00FFFFFFL) ^ crcLookup[(crc & 0xFF) ^ crc8];
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                throw;
            }

            // recoloca a posicao anterior no arquivo
            st.Position = pos;

            // For an empty range crc stays 0xFFFFFFFF and the result is 0; otherwise the result
            // lies from 0 to 4294967295, so the conversion to long cannot overflow.
            return Convert.ToInt64((crc ^ poly));
        }

        /// <summary>
        /// Strings are encoded with code page 1252, so the checksum differs from one taken over,
        /// say, UTF-8 bytes of the same text.
        /// </summary>
        public long CRC(string text)
        {
            byte[] bt = encoder.GetBytes(text);
            return CRC(bt);
        }
        /// <summary>
        /// Opens the file read-only and disposes it after the checksum, also when reading throws.
        /// </summary>
        public long CRCFile(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return CRC(fs, 0, fs.Length);
            }
        }
        public long CRC(byte[] by)
        {
            UInt64 crc = poly;
            long length = by.Length;
            for (long i = 0; i < length; i++)
            {
                crc = ((crc >> 8) & 0x00FFFFFFL) ^ crcLookup[(crc & 0xFF) ^ by[i]];
            }
            return Convert.ToInt64((crc ^ poly));
        }

        /// <summary>
        /// Running value for the incremental methods; it starts at all ones, so a first sum works
        /// without StartByteCRC, and EndByteCRC does not reset it.
        /// </summary>
        UInt64 m_CRC = poly;
        public void StartByteCRC()
        {
            m_CRC = poly;
        }

        public long EndByteCRC()
        {
            return Convert.ToInt64(m_CRC ^ poly);
        }

        public void AddByteCRC(byte b)
        {
            m_CRC = ((m_CRC >> 8) & 0x00FFFFFFL) ^ crcLookup[(m_CRC & 0xFF) ^ b];
        }

        static readonly UInt64[] crcLookup = new UInt64[]{
			0L,1996959894L,3993919788L,2567524794L,
			124634137L,1886057615L,3915621685L,2657392035L,
			249268274L,2044508324L,3772115230L,2547177864L,
			162941995L,2125561021L,3887607047L,2428444049L,
			498536548L,1789927666L,4089016648L,2227061214L,
			450548861L,1843258603L,4107580753L,2211677639L,
			325883990L,1684777152L,4251122042L,2321926636L,
			335633487L,1661365465L,4195302755L,2366115317L,
			997073096L,1281953886L,3579855332L,2724688242L,
			1006888145L,1258607687L,3524101629L,2768942443L,
			901097722L,1119000684L,3686517206L,2898065728L,
			853044451L,1172266101L,3705015759L,2882616665L,
			651767980L,1373503546L,3369554304L,3218104598L,
			565507253L,1454621731L,3485111705L,3099436303L,
			671266974L,1594198024L,3322730930L,2970347812L,
			795835527L,1483230225L,3244367275L,3060149565L,
			1994146192L,31158534L,2563907772L,4023717930L,
			1907459465L,112637215L,2680153253L,3904427059L,
			2013776290L,251722036L,2517215374L,3775830040L,
			2137656763L,141376813L,2439277719L,3865271297L,
			1802195444L,476864866L,2238001368L,4066508878L,
			1812370925L,453092731L,2181625025L,4111451223L,
			1706088902L,314042704L,2344532202L,4240017532L,
			1658658271L,366619977L,2362670323L,4224994405L,
			1303535960L,984961486L,2747007092L,3569037538L,
			1256170817L,1037604311L,2765210733L,3554079995L,
			1131014506L,879679996L,2909243462L,3663771856L,
			1141124467L,855842277L,2852801631L,3708648649L,
			1342533948L,654459306L,3188396048L,3373015174L,
			1466479909L,544179635L,3110523913L,3462522015L,
			1591671054L,702138776L,2966460450L,3352799412L,
			1504918807L,783551873L,3082640443L,3233442989L,
			3988292384L,2596254646L,62317068L,1957810842L,
			3939845945L,2647816111L,81470997L,1943803523L,
			3814918930L,2489596804L,225274430L,2053790376L,
			3826175755L,2466906013L,167816743L,2097651377L,
			4027552580L,2265490386L,503444072L,1762050814L,
			4150417245L,2154129355L,426522225L,1852507879L,
			4275313526L,2312317920L,282753626L,1742555852L,
			4189708143L,2394877945L,397917763L,1622183637L,
			3604390888L,2714866558L,953729732L,1340076626L,
			3518719985L,2797360999L,1068828381L,1219638859L,
			3624741850L,2936675148L,906185462L,1090812512L,
			3747672003L,2825379669L,829329135L,1181335161L,
			3412177804L,3160834842L,628085408L,1382605366L,
			3423369109L,3138078467L,570562233L,1426400815L,
			3317316542L,2998733608L,733239954L,1555261956L,
			3268935591L,3050360625L,752459403L,1541320221L,
			2607071920L,3965973030L,1969922972L,40735498L,
			2617837225L,3943577151L,1913087877L,83908371L,
			2512341634L,3803740692L,2075208622L,213261112L,
			2463272603L,3855990285L,2094854071L,198958881L,
			2262029012L,4057260610L,1759359992L,534414190L,
			2176718541L,4139329115L,1873836001L,414664567L,
			2282248934L,4279200368L,1711684554L,285281116L,
			2405801727L,4167216745L,1634467795L,376229701L,
			2685067896L,3608007406L,1308918612L,956543938L,
			2808555105L,3495958263L,1231636301L,1047427035L,
			2932959818L,3654703836L,1088359270L,936918000L,
			2847714899L,3736837829L,1202900863L,817233897L,
			3183342108L,3401237130L,1404277552L,615818150L,
			3134207493L,3453421203L,1423857449L,601450431L,
			3009837614L,3294710456L,1567103746L,711928724L,
			3020668471L,3272380065L,1510334235L,755167117L
		};

        static readonly System.Text.Encoding encoder = Encoding.GetEncoding(1252);
        /// <summary>
        /// 4294967295
        /// </summary>
        static readonly UInt64 poly = 0xffffffffL;
    }
}
