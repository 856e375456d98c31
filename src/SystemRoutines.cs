/*
 * Reads the program's ClickOnce version and starts external commands through the shell. A command
 * either runs while the caller waits, with the Windows Forms message loop kept running, or is left
 * to run on its own.
 */
using System;
using System.ServiceProcess;

using System.Diagnostics;
using System.Deployment.Application;
using System.Windows.Forms;





namespace Klasses
{
    public static class SystemRoutines
    {
        public static string GetProgramVersion()
        {
            return GetProgramVersion("");
        }

        /// <summary>
        /// Outside a ClickOnce network deployment there is no deployment version, so defaultVersion
        /// is returned; the parameterless overload passes an empty string.
        /// </summary>
        public static string GetProgramVersion(string defaultVersion)
        {
            string result = "";
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                result = ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
            }
            else
            {
                result = defaultVersion;
            }

            return result;
        }


        /// <summary>
        /// Starts command through the shell, so it may be a program, a document or anything else
        /// the shell can open, then waits until the process exits or cancelable reports Canceled.
        /// Whitespace-only arguments or workingDirectory leave the start defaults in place, but
        /// non-blank values are passed untrimmed.
        /// </summary>
        public static void RunCommandAndWait(string command, string arguments, string workingDirectory, ICancelable cancelable)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }

            if (workingDirectory == null)
            {
                throw new ArgumentNullException("workingDirectory");
            }

            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            using (Process process = new System.Diagnostics.Process())
            {
                process.StartInfo.FileName = command.Trim();
                if (arguments.Trim().Length > 0)
                {
                    process.StartInfo.Arguments = arguments;
                }
                if (workingDirectory.Trim().Length > 0)
                {
                    process.StartInfo.WorkingDirectory = workingDirectory;
                }
                process.StartInfo.CreateNoWindow = false;
                process.StartInfo.UseShellExecute = true;
                process.EnableRaisingEvents = false;
                // Start gives false when the shell hands a document to a program that is already
                // running; there is then no process to wait for.
                if (!process.Start())
                {
                    return;
                }

                if (cancelable != null)
                {
                    // Each pass calls Application.DoEvents so that form messages, such as a
                    // WaitBox cancel click that sets Canceled, are handled while the loop spins. A
                    // cancel only ends the wait: disposing the Process object releases its handle
                    // without ending the program.
                    while (!process.HasExited)
                    {
                        if (cancelable.Canceled)
                        {
                            return;
                        }
                        Application.DoEvents();
                    }

                }
                else
                {
                    while (!process.HasExited)
                    {
                        Application.DoEvents();
                    }
                }
            }
        }



        /// <summary>
        /// Starts the command the same way but does not wait. Dispose right after Start releases
        /// only the Process object, and the started program keeps running.
        /// </summary>
        public static void RunCommand(string cmd, string args, string workingDirectory)
        {
            if (workingDirectory == null)
            {
                throw new ArgumentNullException("workingDirectory");
            }

            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            if (cmd == null)
            {
                throw new ArgumentNullException("cmd");
            }

            Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = cmd.Trim();
            if (args.Trim().Length > 0)
            {
                process.StartInfo.Arguments = args;
            }
            if (workingDirectory.Trim().Length > 0)
            {
                process.StartInfo.WorkingDirectory = workingDirectory;
            }
            process.StartInfo.CreateNoWindow = false;
            process.StartInfo.UseShellExecute = true;
            process.EnableRaisingEvents = false;
            process.Start();
            process.Dispose();
        }



    }
}
