using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Native launcher for Bowditch Plot & Adjust.
///
/// It launches pythonw.exe with the desktop_app module without
/// showing a console window.
/// </summary>
class BowditchLauncher
{
    // P/Invoke for AttachConsole
    private const int ATTACH_PARENT_PROCESS = -1;

    [DllImport("kernel32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    static extern bool AttachConsole(int dwProcessId);

    static int Main(string[] args)
    {
        string installDir = AppDomain.CurrentDomain.BaseDirectory;

        // Check if we should attach to parent console for headless/CLI mode
        bool headless = false;

        foreach (string arg in args)
        {
            if (arg == "--headless-check" || arg == "--help" || arg == "-h")
            {
                headless = true;
            }
        }

        string pythonExe = Path.Combine(installDir, "python", headless ? "python.exe" : "pythonw.exe");
        if (!File.Exists(pythonExe))
        {
            // Falls back to python.exe when the chosen interpreter is absent. In GUI mode
            // CreateNoWindow still hides its console.
            pythonExe = Path.Combine(installDir, "python", "python.exe");
        }

        string moduleArgs = "-I -X utf8 -m launcher.desktop_app";
        foreach (string arg in args)
        {
            // Properly escape quotes for command line
            moduleArgs += " \"" + EscapeArgument(arg) + "\"";
        }

        ProcessStartInfo psi = new ProcessStartInfo();
        psi.FileName = pythonExe;
        psi.Arguments = moduleArgs;
        psi.WorkingDirectory = installDir;
        psi.UseShellExecute = false;
        psi.CreateNoWindow = !headless;

        if (headless)
        {
            // Attaches to the caller's console so the relayed output reaches its terminal. The
            // result is ignored.
            AttachConsole(ATTACH_PARENT_PROCESS);
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
        }

        using (Process p = Process.Start(psi))
        {
            if (headless)
            {
                // Stderr is read asynchronously while stdout is read synchronously, so neither
                // pipe can fill and block the child while the other is being drained.
                Task<string> stderrTask = p.StandardError.ReadToEndAsync();
                string stdout = p.StandardOutput.ReadToEnd();
                string stderr = stderrTask.Result;

                p.WaitForExit();

                if (!string.IsNullOrEmpty(stdout)) Console.Out.Write(stdout);
                if (!string.IsNullOrEmpty(stderr)) Console.Error.Write(stderr);

                return p.ExitCode;
            }

            // In GUI mode this returns at once without waiting, so the child's exit code is not
            // reported.
            return 0;
        }
    }

    // Escapes an argument for use inside double quotes, doubling backslashes
    // that precede a quote or the closing quote.
    static string EscapeArgument(string arg)
    {
        StringBuilder sb = new StringBuilder();
        int backslashes = 0;
        foreach (char ch in arg)
        {
            if (ch == '\\')
            {
                backslashes++;
                continue;
            }
            if (ch == '"')
            {
                // Backslashes before a quote are doubled and one more escapes the quote, so a\"b
                // becomes a\\\"b.
                sb.Append('\\', backslashes * 2 + 1);
            }
            else
            {
                sb.Append('\\', backslashes);
            }
            sb.Append(ch);
            backslashes = 0;
        }
        // Trailing backslashes are doubled so the closing quote stays unescaped, so C:\dir\
        // becomes C:\dir\\.
        sb.Append('\\', backslashes * 2);
        return sb.ToString();
    }
}
