/*
 * Splits a file path into folder, name and extension and builds it back, and offers helpers that
 * find an unused file name and format byte counts. Parsing turns forward slashes into backslashes,
 * cuts at the last backslash and then at the last dot. The Path setter adds a trailing backslash
 * when it is missing, so FileSpec can simply join folder and full name.
 */
using System;
using System.IO;

namespace SYTAREX.Services
{
    public struct sytarexFileSpec
    {
        string mstrExtn;
        string mstrName;
        string mstrPath;

        /// <summary>
        /// Returns the name unchanged if no file exists there; otherwise inserts a space and a
        /// counter from 2 upward before the extension, e.g. C:\Docs\a.txt becomes C:\Docs\a 2.txt,
        /// or C:\Docs\a 3.txt if that exists too.
        /// </summary>
        public static string UniqueFileName(string FileSpec)
        {
            if (!File.Exists(FileSpec))
                return FileSpec;
            string fileSpec;
            int count = 2;
            sytarexFileSpec origFileSpec = new sytarexFileSpec(FileSpec);
            string extn = origFileSpec.Extn.Length > 0 ? "." + origFileSpec.Extn : "";
            fileSpec = string.Format(@"{0}{1} {2}{3}", origFileSpec.Path, origFileSpec.Name, count, extn);
            while(File.Exists(fileSpec))
            {
                count += 1;
                fileSpec = string.Format(@"{0}{1} {2}{3}", origFileSpec.Path, origFileSpec.Name, count, extn);
            }
            return fileSpec;
        }

        /// <summary>
        /// A struct constructor must assign every field before calling an instance method, hence
        /// the resets before ParseFileSpec.
        /// </summary>
        public sytarexFileSpec(string FileSpec)
        {
            mstrPath = "";
            mstrName = "";
            mstrExtn = "";
            ParseFileSpec(FileSpec);
        }

        public string FileSpec
        {
            get { return mstrPath + FullName; }
            set { ParseFileSpec(value); }
        }

        public string Path
        {
            get { return mstrPath; }
            set 
            { 
                mstrPath = value;
                if (!mstrPath.EndsWith("\\"))
                    mstrPath += "\\";
            }
        }

        public string Name
        {
            get { return mstrName; }
            set { mstrName = value; }
        }

        public string Extn
        {
            get { return mstrExtn; }
            // All dots are removed, so Extn is stored without its leading dot and FullName adds
            // one back.
            set { mstrExtn = value.Replace(".", ""); }
        }

        public string FullName
        {
            get 
            {
                string fullName = mstrName;
                if (mstrExtn.Length > 0)
                    fullName += "." + mstrExtn;
                return fullName;
            }
            set 
            {
                // Splitting at the last dot means a.b.txt gives Name a.b and Extn txt, and
                // .gitignore gives an empty Name; without a dot only Name is set and Extn keeps
                // its value.
                int index = value.LastIndexOf('.');
                if (index > -1)
                {
                    Name = value.Substring(0, index);
                    Extn = value.Substring(index + 1);
                }
                else
                    Name = value;
            }
        }

        private void ParseFileSpec(string FileSpec)
        {
            // First pull off the path.
            mstrPath = "";
            mstrName = "";
            mstrExtn = "";
            FileSpec = FileSpec.Replace('/', '\\');
            int slash = FileSpec.LastIndexOf('\\');
            if (slash > -1)
            {
                // FullName gets the part after the last backslash; Path gets everything up to and
                // including it.
                FullName = FileSpec.Substring(slash + 1);
                Path = FileSpec.Substring(0, slash + 1);
            }
            else
                FullName = FileSpec;
        }

        public static string ExtractPath(string FileSpec)
        {
            sytarexFileSpec fileSpec = new sytarexFileSpec(FileSpec);
            return fileSpec.Path;
        }

        public static string ExtractName(string FileSpec)
        {
            sytarexFileSpec fileSpec = new sytarexFileSpec(FileSpec);
            return fileSpec.Name;
        }

        public static string ExtractFullName(string FileSpec)
        {
            sytarexFileSpec fileSpec = new sytarexFileSpec(FileSpec);
            return fileSpec.FullName;
        }

        public static string ExtractExtn(string FileSpec)
        {
            sytarexFileSpec fileSpec = new sytarexFileSpec(FileSpec);
            return fileSpec.Extn;
        }

        public static string FormatFileSize(long FileSize)
        {
            // Thresholds are strict, so exactly 1024 prints as 1024 Bytes while 1536 prints as
            // 1.50 KB; negative sizes fall through to Bytes.
            if (FileSize > 1024d * 1024d * 1024d * 1024d)
            {
                double TB = (double)FileSize / (1024d * 1024d * 1024d * 1024d);
                return TB.ToString("0.00 TB");
            }
            else if (FileSize > 1024d * 1024d * 1024d)
            {
                double GB = (double)FileSize / (1024d * 1024d * 1024d);
                return GB.ToString("0.00 GB");
            }
            else if (FileSize > 1024d * 1024d)
            {
                double MB = (double)FileSize / (1024d * 1024d);
                return MB.ToString("0.00 MB");
            }
            else if (FileSize > 1024d)
            {
                double KB = (double)FileSize / 1024;
                return KB.ToString("0.00 KB");
            }
            else
                return FileSize + " Bytes";
        }
    }

}
