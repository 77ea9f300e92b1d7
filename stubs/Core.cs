// Stand-in for the suite's TORLATIX.Core library: application globals, conversions, file helpers,
// translation (default texts), the error and process loggers, exceptions and message boxes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using TORLATIX.ValvaRia.Data;

namespace TORLATIX.Core
{
    public delegate void Core_ShowProgress(object sender, string text, Color foreColor, FontStyle style, int option);

    /// <summary>Indexes of the AssemblyInfo arrays: name, location, version.</summary>
    public enum AssemblyInfo { AssemblyProduct = 0, AssemblyLocation = 1, AssemblyFileVersion = 2 }

    public static class Application
    {
        public static string Copyright { get; set; }
        public static string Version { get; set; }
        public static string Directory { get; set; }
        public static string WorkstationName { get; set; }
        public static Guid ProgramID { get; set; }
        public static string UserName { get; set; } = Environment.UserName;
    }

    public static class Translation
    {
        // No translation tables are installed: every text is its given default.
        public static string Msg(string className, string key, string defaultText) { return defaultText; }
        public static string Txt(string className, string key, string defaultText) { return defaultText; }
    }

    public static class CoreLib
    {
        /// <summary>Turns the suite's backslash paths into paths of this platform.</summary>
        public static string LocalPath(string path) { return path?.Replace('\\', Path.DirectorySeparatorChar); }

        public static bool ToBool(object value)
        {
            if (value == null || value is DBNull) return false;
            if (value is string s) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            return Convert.ToBoolean(value);
        }
        public static int ToInt(object value, int defaultValue = 0)
        {
            try { return value == null || value is DBNull ? defaultValue : Convert.ToInt32(value); }
            catch { return defaultValue; }
        }
        public static long ToLong(object value, long defaultValue = 0)
        {
            try { return value == null || value is DBNull ? defaultValue : Convert.ToInt64(value); }
            catch { return defaultValue; }
        }
        public static Guid ToGuid(object value)
        {
            if (value is Guid g) return g;
            return Guid.TryParse(Convert.ToString(value), out g) ? g : Guid.Empty;
        }
        /// <summary>The value as text, at most maxLength characters (-1: no limit); null stays null.</summary>
        public static string ToString(object value, int maxLength)
        {
            string s = value == null || value is DBNull ? null : Convert.ToString(value);
            return s != null && maxLength >= 0 && s.Length > maxLength ? s.Substring(0, maxLength) : s;
        }

        public static T GetAssemblyAttribute<T>(Assembly assembly) where T : Attribute
        {
            return (T)assembly.GetCustomAttributes(typeof(T), false).First();
        }

        public static bool CopyFileUI(string source, string destination, bool overwrite, FileAttributes attributes = FileAttributes.Normal)
        {
            source = LocalPath(source); destination = LocalPath(destination);
            if (!File.Exists(source) || (!overwrite && File.Exists(destination))) return false;
            Directory.CreateDirectory(Path.GetDirectoryName(destination));
            File.Copy(source, destination, true);
            File.SetAttributes(destination, attributes);
            return true;
        }
        /// <summary>Copies the files that match a mask such as "dir\*.*" into a folder.</summary>
        public static void CopyFileMask(string mask, string destinationDir)
        {
            mask = LocalPath(mask);
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(mask), Path.GetFileName(mask)))
                CopyFileUI(file, Path.Combine(LocalPath(destinationDir), Path.GetFileName(file)), true);
        }
        public static void DeleteFile(string path) { if (File.Exists(LocalPath(path))) File.Delete(LocalPath(path)); }
        public static void RenameFile(string source, string destination) { File.Move(LocalPath(source), LocalPath(destination)); }
    }

    public static class FastFileAction
    {
        public static bool Copy(string source, string destination, bool overwrite) { return CoreLib.CopyFileUI(source, destination, overwrite); }
    }

    public static class ObjectExtensions
    {
        public static int ToInt(this object value, int defaultValue) { return CoreLib.ToInt(value, defaultValue); }
        public static bool In(this string value, params string[] list) { return list != null && list.Contains(value); }
    }

    public static class ArrayExtensions
    {
        public static void Add<T>(ref T[] array, T[] items) { array = (array ?? new T[0]).Concat(items).ToArray(); }
    }

    public enum ExceptionSeverity { Info, Warning, System, Fatal }

    public class TORLATIXGeneralException : Exception
    {
        public TORLATIXGeneralException(string message, Exception inner) : base(message, inner) { }
        public object[] TextParams { get; set; }
        public int Severity { get; set; }
    }

    public static class ExceptionHandling
    {
        public static TORLATIXGeneralException CreateException(string source, string function, int number, string message, Exception inner)
        {
            return new TORLATIXGeneralException(source + "." + function + " #" + number + ": " + message, inner);
        }
    }

    /// <summary>Reversible text coding of stored passwords (base64 of the UTF-8 bytes XOR a key).</summary>
    public class CryptoCoder
    {
        const string DefaultKey = "TORLATIX";

        public string DecryptString(string text, string key)
        {
            if (string.IsNullOrEmpty(text)) return text;
            return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text), key));
        }
        static byte[] Xor(byte[] data, string key)
        {
            byte[] k = Encoding.UTF8.GetBytes(string.IsNullOrEmpty(key) ? DefaultKey : key);
            for (int i = 0; i < data.Length; i++) data[i] ^= k[i % k.Length];
            return data;
        }
    }

    public static class MessageDialogs
    {
        public static class VXMessageBox
        {
            public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                return MessageBox.Show(text, caption, buttons, icon);
            }
        }
    }

    /// <summary>Base of the suite's text writers: a file opened by OpenWriter and written line by line.</summary>
    public class BaseReaderWriter : IDisposable
    {
        protected StreamWriter m_writer;

        public static string Ident(int ident) { return new string(' ', Math.Max(0, ident) * 2); }

        public string FileName { get; private set; }

        public void OpenWriter(string filePath, bool append)
        {
            FileName = CoreLib.LocalPath(filePath);
            string dir = Path.GetDirectoryName(FileName);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            m_writer = new StreamWriter(FileName, append, Encoding.UTF8);
        }
        public void WriteText(string text) { m_writer.Write(text); }
        public void WriteNewLine() { m_writer.WriteLine(); }
        public void WriteTextLine(string text) { m_writer.WriteLine(text); }
        public void WriteLine(string header = null)
        {
            m_writer.Write(string.IsNullOrEmpty(header) ? new string('-', 80) : "--- " + header + " " + new string('-', Math.Max(3, 75 - header.Length)));
        }
        public void Flush() { m_writer?.Flush(); }
        public void Close() { m_writer?.Dispose(); m_writer = null; }
        public virtual void Dispose() { Close(); }
    }

    public class ProcessLogger : BaseReaderWriter
    {
        public static string CreateFileName(string name, string program) { return CreateFileName(name, program, ".log"); }
        protected static string CreateFileName(string name, string program, string extension)
        {
            return $"{name}_{program}_{DateTime.Now:yyyyMMdd_HHmmss}{extension}";
        }

        public void WriteContentInfo() { WriteTextLine($"{GetType().Name} {FileName}"); }
        public void WriteProgramInfo()
        {
            WriteTextLine($"User: {Application.UserName}  Workstation: {Application.WorkstationName ?? Environment.MachineName}  Version: {Application.Version}");
        }
        public void WriteProcessInfo(string process, string product, string version, string method, string info)
        {
            WriteTextLine($"Process: {process}  Product: {product}  Version: {version}  Method: {method}");
            WriteText(info);
        }
        public void WriteSourceInfo(string source) { WriteTextLine("Source: " + source); }
        public void WriteDestinationInfo(string name, string key, string path, string userConnection, string metaConnection, string other)
        {
            WriteTextLine($"Destination: {name} {key} {path}");
            WriteTextLine($"  User: {userConnection}");
            WriteTextLine($"  Meta: {metaConnection}");
            if (other != null) WriteTextLine("  " + other);
        }
    }

    public class ErrorLogger : ProcessLogger
    {
        private readonly HashSet<string> m_written = new HashSet<string>();

        public static new string CreateFileName(string name, string program) { return CreateFileName(name, program, ".err"); }

        /// <summary>When false, an error text already written is not written again.</summary>
        public bool LogDuplicates { get; set; }

        public void WriteError(Exception error)
        {
            for (Exception e = error; e != null; e = e.InnerException) WriteTextLine($"{e.GetType().Name}: {e.Message}");
        }

        /// <summary>Logs a failed object state or an exception; true when something was logged.</summary>
        public bool WriteObjectState(object obj, ObjectState state, Exception error)
        {
            if (error == null && (state == null || state.Executed)) return false;
            string text = $"{obj?.GetType().Name ?? "(none)"} {obj}: {error?.Message ?? state.ToString()}";
            if (!LogDuplicates && !m_written.Add(text)) return true;
            WriteTextLine(text);
            if (error != null) WriteError(error.InnerException);
            return true;
        }
    }
}

namespace TORLATIX.Core.LOGIC
{
    /// <summary>The V9 file layout of a project; the merger only carries it.</summary>
    public class V9FileStructure { }
}
