// Stand-in for cabarc.exe, the Windows SDK cabinet tool that DotMAPI runs from its bin folder to
// pack and unpack folder exports. It takes the cabarc command lines DotMAPI builds
// ("[-r] [-p] [-P prefix] n cab files..." and "[-r] [-p] x cab destdir\") and hands the work to
// gcab. Paths may use backslashes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

static class Cabarc
{
    static int Main(string[] args)
    {
        bool recurse = false, keepPaths = false;
        string prefix = null;
        int i = 0;
        for (; i < args.Length && args[i].StartsWith("-"); i++)
        {
            if (args[i] == "-r") recurse = true;
            else if (args[i] == "-p") keepPaths = true;
            else if (args[i] == "-P" && i + 1 < args.Length) prefix = Unix(args[++i]).Trim('/');
        }
        if (args.Length - i < 3 || (args[i] != "n" && args[i] != "x"))
        {
            Console.Error.WriteLine("usage: cabarc [-r] [-p] [-P prefix] n|x cabfile files|destdir");
            return 1;
        }
        string cab = Path.GetFullPath(Unix(args[i + 1]));
        if (args[i] == "x")
        {
            string dest = Unix(args[args.Length - 1]);
            Directory.CreateDirectory(dest);
            return Gcab(dest, new[] { "-x", cab });
        }

        // The names stored are the paths without the prefix (-p), else the bare file names.
        var names = new List<string>();
        string baseDir = "/";
        foreach (string spec in args.Skip(i + 2).Select(Unix))
        {
            string dir = Path.GetDirectoryName(spec), pattern = Path.GetFileName(spec);
            if (pattern == "*.*") pattern = "*";
            foreach (string file in Directory.GetFiles(dir == "" ? "." : dir, pattern,
                recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
            {
                string full = Path.GetFullPath(file), rel = full.TrimStart('/');
                if (prefix != null && (rel + "/").StartsWith(prefix + "/"))
                {
                    rel = rel.Substring(prefix.Length).TrimStart('/');
                    baseDir = "/" + prefix;
                }
                names.Add(keepPaths ? rel : full);
            }
        }
        var gcabArgs = new List<string> { "-c" };
        if (!keepPaths) gcabArgs.Add("-n");
        gcabArgs.Add(cab);
        gcabArgs.AddRange(names);
        return Gcab(keepPaths ? baseDir : "/", gcabArgs);
    }

    static string Unix(string path)
    {
        return path.Replace('\\', '/');
    }

    static int Gcab(string workDir, IEnumerable<string> args)
    {
        var psi = new ProcessStartInfo("gcab", string.Join(" ", args.Select(a => "'" + a.Replace("'", "'\\''") + "'")));
        psi.UseShellExecute = false;
        psi.WorkingDirectory = workDir;
        using (Process p = Process.Start(psi))
        {
            p.WaitForExit();
            return p.ExitCode;
        }
    }
}
