using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace SYTAREX.Services
{
    public static class Utility
    {

		#region SystemParametersInfo Routines
		
		private const int SPI_SETDESKWALLPAPER = 20;
		private const int SPIF_UPDATEINIFILE = 0x01;
		private const int SPIF_SENDWININICHANGE = 0x02;
		
		[DllImport("user32.dll", EntryPoint="SystemParametersInfo", CharSet=CharSet.Auto)]
		static extern int SystemParametersInfo(int uAction, int uParam, string lpvParam, int fuWinIni);
        #endregion

		#region File Routines

		public static void ExportResoruceBinary(object Resoruce, string FileName)
		{
			byte[] b = (byte[])Resoruce;
			try
			{
				File.WriteAllBytes(FileName, b);
			}
			catch { }
		}

		public static string FormatTempFileName(string FileName, string FileExtn = "")
		{
			if (FileExtn.Length == 0)
				return string.Format("{0}{1}", Path.GetTempPath(), FileName);
			else
			{
				if (!FileExtn.StartsWith("."))
					FileExtn = "." + FileExtn;
				return string.Format("{0}{1}{2}", Path.GetTempPath(), FileName, FileExtn);
			}
		}
        #endregion

        #region System

        public static string ApplicationPath
        {
            get { return Application.ExecutablePath.Substring(0, Application.ExecutablePath.LastIndexOf(Path.DirectorySeparatorChar) + 1); }
        }

        public static string AppDataFolder
        {
            get
            {
                string sPath = Application.CommonAppDataPath.Replace(Application.ProductVersion, "");
                if (!sPath.EndsWith(@"\"))
                    sPath += @"\";
                if (!Directory.Exists(sPath))
                    Directory.CreateDirectory(sPath);
                return sPath;
            }
        }

		public enum WallpaperDisplayStyles { Tiled = 0, Centered = 1, Stretched = 2 }

		public static void SetWallpaper(string FileSpec, WallpaperDisplayStyles style = WallpaperDisplayStyles.Stretched)
		{
			RegistryKey oKey;
			oKey = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true);
			if (style == WallpaperDisplayStyles.Stretched)
			{
				oKey.SetValue(@"WallpaperStyle", 2.ToString());
				oKey.SetValue(@"TileWallpaper", 0.ToString());
			}
			if (style == WallpaperDisplayStyles.Centered)
			{
				oKey.SetValue(@"WallpaperStyle", 1.ToString());
				oKey.SetValue(@"TileWallpaper", 0.ToString());		
			}
			if (style == WallpaperDisplayStyles.Tiled)
			{
				oKey.SetValue(@"WallpaperStyle", 1.ToString());
				oKey.SetValue(@"TileWallpaper", 1.ToString());
			}

			oKey.Close();

			SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, FileSpec, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
		}
		#endregion

		#region Strings
		public static string FormatFileSize(Int64 FileSize)
		{

			if (FileSize > (1024 * 1024 * 1024 * (Int64)1024))
			{
				double TBytes = FileSize / (1024.0 * 1024 * 1024 * 1024);
				return TBytes.ToString("0.00 TB");
			}
			else if (FileSize > (1024 * 1024 * 1024))
			{
				double GBytes = FileSize / (1024.0 * 1024 * 1024);
				return GBytes.ToString("0.00 GB");
			}
			else if (FileSize > (1024 * 1024))
			{
				double MBytes = FileSize / (1024.0 * 1024);
                return MBytes.ToString("0.00 MB");
			}
			else if (FileSize > (1024))
			{
				double KBytes = FileSize / (1024.0);
				return KBytes.ToString("0.00 KB");
                
			}
			else
			{
				return FileSize.ToString() + " Bytes";
			}
		}

		#endregion

		#region SYTAREX Forms

		public static void CenterFormOnForm(Form Child, Form CenterOn)
		{
			if (Child == null || CenterOn == null)
				return ;
			
			Child.Location = new Point(CenterOn.Left + (CenterOn.Width / 2) - (Child.Width / 2), CenterOn.Top + (CenterOn.Height / 2) - (Child.Height / 2));
		}

		public static void CascadeFormFromForm(Form Child, Form CenterOn)
		{
			if (Child == null || CenterOn == null)
				return ;
			
			Child.Location = new Point(CenterOn.Left + 20, CenterOn.Top + 20);
		}

		#endregion

		#region String Utilities

		public static string FormatLongDateTime(DateTime date)
		{
			return string.Format("{0} @ {1}", date.ToLongDateString(), date.ToLongTimeString());
		}

		public static bool ParseKey(string Source, string Delimeter, out string KeyWord, out string KeyValue)
		{
			if (Source.Contains(Delimeter))
			{
				int Pos = Source.IndexOf(Delimeter);
                KeyWord = Source.Substring(0, Pos);
				KeyValue = Source.Substring(Pos + Delimeter.Length);
				return true;
			}

			KeyWord = "";
			KeyValue = "";
			return false;
		}

        public static void OpenURL(string URL)
        {
            System.Diagnostics.Process oApp = new System.Diagnostics.Process();
            oApp.StartInfo.FileName = URL;
            oApp.StartInfo.UseShellExecute = true;
            oApp.StartInfo.RedirectStandardOutput = false;
            oApp.Start();
        }

		public enum UpdateCompareLevel { Major, Minor, Patch, Build }



		public static long VersionNumber(string ProductVersion, UpdateCompareLevel VersionCompare = UpdateCompareLevel.Build)
		{
			string[] sVersion = ProductVersion.Split('.');
			string sCompareVersion;
			if (VersionCompare == UpdateCompareLevel.Build)
				sCompareVersion = long.Parse(sVersion[0]).ToString("000") + long.Parse(sVersion[1]).ToString("000") + long.Parse(sVersion[2]).ToString("000") + long.Parse(sVersion[3]).ToString("0000");
			else if (VersionCompare == UpdateCompareLevel.Patch)
				sCompareVersion = long.Parse(sVersion[0]).ToString("000") + long.Parse(sVersion[1]).ToString("000") + long.Parse(sVersion[2]).ToString("000");
			else if (VersionCompare == UpdateCompareLevel.Minor)
				sCompareVersion = long.Parse(sVersion[0]).ToString("000") + long.Parse(sVersion[1]).ToString("000");
			else
				sCompareVersion = long.Parse(sVersion[0]).ToString("000");
			return long.Parse(sCompareVersion);
		}

		public static int CountWords(string Text, bool StripTags = true)
		{
			int WordCount = 0;
            
			if (!StripTags)
				WordCount = Text.Split(' ').Length;
			else
			{
				Regex temp = new Regex("<[^>]+>");
				Text = temp.Replace(Text, "");
				WordCount = Text.Split(' ').Length;
			}
			return WordCount;
		}

        public static bool IsValidEmail(string email)
        {
            if (email.Length == 0) return false;
            return System.Text.RegularExpressions.Regex.IsMatch(email,
                @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
        }


        #endregion

        #region Security

        private static readonly byte[] PasswordSalt = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D };

        //////////////////////////////////////////////////////////////////////////
        //
        //clearArrayBytes:
        //performs encryption on the passed byte array using the passed key and IV values
        public static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            //Create a MemoryStream that is going to #accept the  encrypted byte
            MemoryStream ms = new MemoryStream();
            //Create a  symmetric algorithm
            Rijndael alg = Rijndael.Create();
            //Now  set the key and the IV.
            alg.Key = Key;
            alg.IV = IV; //create the  object to perform the encryption
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);

            //take the byte passed in and encrypt it
            cs.Write(clearData, 0, clearData.Length);
            cs.Close(); //take the encrypted bytes in the memory stream and return them as a byte array
            return ms.ToArray();
        }

        //clearString:
        // //Performs encryption on the passed string using the password
        //as the generator for the key and the IV
        public static string Encrypt(string clearText, string Password)
        {
            //First we need to turn the input ///////strings into a byte array.
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
            //We are using Salt to make it harder to guess ///our key using a dictionary attack,
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, PasswordSalt);
            //Pass the returned byte arrays, encrypted, and return a string
            byte[] encryptedData = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            return Convert.ToBase64String(encryptedData);
        }

        //clearBytes:
        //Performs encryption on the passed string using a password
        //as the generator for the key and the IV
        public static byte[] Encrypt(byte[] clearData, string Password)
        {
            //We are using Salt to make it harder to guess ///our key using a dictionary attack,
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, PasswordSalt);
            //Pass the byte arrays, and encrypt it
            return Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        //fileIn/fileOut:
        //Performs encryption on the input file and saves the result to the output file
        public static void Encrypt(string fileIn, string fileOut, string Password)
        {
            //First we are going to open the file streams
            FileStream fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
            FileStream fsEncrypted = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
            //Then we are going to derive a Key and an IV from the Password and use that to encrypt
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, PasswordSalt);
            Rijndael alg = Rijndael.Create();
            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);
            CryptoStream cs = new CryptoStream(fsEncrypted, alg.CreateEncryptor(), CryptoStreamMode.Write);
            //Now create crytpostream and fill the buffer
            int bufferLen = 4096;
            Byte[] buffer = new byte[bufferLen];
            int bytesRead;
            do
            {
                bytesRead = fsIn.Read(buffer, 0, bufferLen);
                cs.Write(buffer, 0, bytesRead);
            } while (bytesRead != 0);

            //Take everything and close the files
            cs.Close();
            fsIn.Close();
        }

        //
        //clearArrayBytes:
        //Performs decryption on the passed byte array using the passed key and IV values
        public static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            //Create a MemoryStream that is going to #accept the  decrypted byte
            MemoryStream ms = new MemoryStream();
            //Create a  symmetric algorithm
            Rijndael alg = Rijndael.Create();
            //Now  set the key and the IV.
            alg.Key = Key;
            alg.IV = IV; //create the  object to perform the decryption
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);

            //take the byte passed in and decrypt it
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close(); //take the decrypted bytes in the memory stream and return them as a byte array.

            return ms.ToArray();
        }

        //clearString:
        // //Performs decryption on the passed string using the password
        //as the generator for the key and the IV
        public static string Decrypt(string cipherText, string Password)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            //We are using Salt to make it harder to guess ///our key using a dictionary attack,
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, PasswordSalt);
            //Pass the returned byte arrays, decrypted, and return a string
            byte[] clearData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            return System.Text.Encoding.Unicode.GetString(clearData);
        }

        //clearBytes:
        //Performs decryption on the passed string using a password
        //as the generator for the key and the IV
        public static byte[] Decrypt(byte[] cipherData, string Password)
        {
            //We are using Salt to make it harder to guess ///our key using a dictionary attack,
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, PasswordSalt);
            //Pass the byte arrays, and decrypt it
            return Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        //fileIn/fileOut:
        //Performs decryption on the input file and saves the result to the output file
        public static void Decrypt(string fileIn, string fileOut, string Password)
        {
            //First we are going to open the file streams
            FileStream fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
            FileStream fsEncrypted = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
            //Then we are going to derive a Key and an IV from the Password and use that to decrypt
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, PasswordSalt);
            Rijndael alg = Rijndael.Create();
            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);
            CryptoStream cs = new CryptoStream(fsEncrypted, alg.CreateDecryptor(), CryptoStreamMode.Write);
            //Now create crytpostream and fill the buffer
            int bufferLen = 4096;
            Byte[] buffer = new byte[bufferLen];
            int bytesRead;
            do
            {
                bytesRead = fsIn.Read(buffer, 0, bufferLen);
                cs.Write(buffer, 0, bytesRead);
            } while (bytesRead != 0);

            //Take everything and close the files
            cs.Close();
            fsIn.Close();
        }
        #endregion

    }
}
