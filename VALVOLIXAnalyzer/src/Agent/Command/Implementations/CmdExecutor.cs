/*
 * Runs a command through an interactive cmd.exe and returns what it printed after the command. The
 * command is wrapped as cmd /c "...", typed into the shell's standard input, and then input is
 * closed; output is read back in code page 866. Run waits for all output, while RunAsync reads
 * line by line against the Timeout deadline and logs errors instead of throwing them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using NLog;

namespace VALVOLIX.Analyzer.Agent.Command.Implementations
{
    public class CmdExecutor : ICmdExecutor
    {
        readonly Logger log = LogManager.GetLogger(typeof(CmdExecutor).ToString());

        private string BuildCommandViaCmd(string command)
        {
            return string.Format("cmd /c \"{0}\"", command);
        }

        private StreamReader RunCmdCommand(string cmdCommand)
        {
            var cmd = new Process
            {
                StartInfo =
                {
                    FileName = "cmd.exe",
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    UseShellExecute = false
                }
            };
            cmd.Start();
            cmd.StandardInput.WriteLine(cmdCommand);
            cmd.StandardInput.Flush();
            // Closing input ends the interactive shell after this one line, which lets ReadToEnd
            // in Run return.
            cmd.StandardInput.Close();
            return new StreamReader(cmd.StandardOutput.BaseStream, Encoding.GetEncoding(866));
        }

        #region ICmdExecutor Members

        public string Run(string command)
        {
            var commandViaCmd = BuildCommandViaCmd(command);
            var outputStreamReader = RunCmdCommand(commandViaCmd);
            string output = outputStreamReader.ReadToEnd();
            // Everything up to and including the first copy of the wrapped command is cut, such as
            // the shell's echo of the typed line. If that text never appears, the whole output is
            // kept.
            int cmdIndex = output.IndexOf(commandViaCmd, StringComparison.Ordinal);
            if (cmdIndex < 0)
            {
                return output.Trim();
            }
            return output.Substring(cmdIndex + commandViaCmd.Length).Trim();
        }

        public string RunAsync(string command)
        {
            try
            {
                string commandViaCmd = BuildCommandViaCmd(command);
                StreamReader reader = RunCmdCommand(commandViaCmd);
                var output = string.Empty;
                DateTime start = DateTime.Now;
                // Stops at end of output or after Timeout seconds, also while a line is still
                // awaited.
                var line = reader.ReadLineAsync();
                // Each wait gets only the time left. With Timeout 60 and 45 seconds gone, it waits
                // at most 15; Math.Max stops the span from going negative.
                while (line.Wait(TimeSpan.FromSeconds(Math.Max(0, Timeout - (DateTime.Now - start).TotalSeconds))) && line.Result != null)
                {
                    output += line.Result + Environment.NewLine;
                    line = reader.ReadLineAsync();
                }

                int cmdIndex = output.IndexOf(commandViaCmd, StringComparison.Ordinal);
                return cmdIndex >= 0 ? output.Substring(cmdIndex + commandViaCmd.Length).Trim() : output.Trim();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            // Reached only after an exception, so callers get an empty string.
            return string.Empty;
        }

        public int Timeout { get; set; } = 60;

        #endregion
    }
}
