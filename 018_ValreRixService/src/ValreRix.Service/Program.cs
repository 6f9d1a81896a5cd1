/*
 * Starts the service under the service control manager, or as a console program when the session
 * is interactive or the runtime is Mono. In console mode, RunInteractive calls each service's
 * protected OnStart through reflection. It then waits until the user types exit, and calls OnStop
 * on each service the same way.
 */
using System;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;

namespace ValreRix.Service
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] argArray)
        {
            ServiceBase[] servicesToRun = new ServiceBase[]
            {
                new SchuleService()
            };
            // Type.GetType("Mono.Runtime") returns a type only under Mono, so Mono always takes
            // the console path.
            if (Environment.UserInteractive || Type.GetType("Mono.Runtime") != null)
            {
                RunInteractive(servicesToRun, argArray);
            }
            else
            {
                ServiceBase.Run(servicesToRun);
            }
        }

        static void StartServer(string[] argArray)
        {
        }

        static void RunInteractive(ServiceBase[] servicesToRun, string[] argArray)
        {
            Console.WriteLine("Services running in interactive mode.");
            Console.WriteLine();

            // OnStart is protected on ServiceBase, so it is looked up with NonPublic instance
            // flags. Each service gets the command-line arguments as its start arguments.
            MethodInfo onStartMethod = typeof(ServiceBase).GetMethod("OnStart",
                BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (ServiceBase service in servicesToRun)
            {
                Console.Write("Starting {0}...", service.ServiceName);
                onStartMethod.Invoke(service, new object[] { argArray });
                Console.Write("Started");
            }

            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine("Enter exit to stop the services and end the process...");

            bool exit = false;
            while (!exit)
            {
                string Text = Console.ReadLine();
                // A null line means standard input has ended. The thread then sleeps forever, so
                // the services keep running and the stop code below is never reached.
                if (Text == null)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
                if (Text == "exit")
                {
                    exit = true;
                }
            }

            // OnStop is also protected. Invoking it lets each service shut down its child process
            // before the message and the one-second pause.
            MethodInfo onStopMethod = typeof(ServiceBase).GetMethod("OnStop",
                BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (ServiceBase service in servicesToRun)
            {
                Console.Write("Stopping {0}...", service.ServiceName);
                onStopMethod.Invoke(service, null);
                Console.WriteLine("Stopped");
            }

            Console.WriteLine("All services stopped.");
            // Keep the console alive for a second to allow the user to see the message.
            Thread.Sleep(1000);
        }
    }
}
