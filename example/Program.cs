// The host's part, as the MIDAS client program does it through COM: usage Example.exe COMPANY USER
using System;
using KIgPindmBD;

namespace Example
{
    /// <summary>
    /// Console host that connects with the company and user given on the command line, logs in,
    /// prints the login result and then the server date.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            using (KIgPindm servidor = new KIgPindm())
            {
                // args[0] is the company and args[1] the user; with fewer than two arguments the
                // indexing throws before anything is sent.
                servidor.Set_Appserver(args[0], args[1]);

                object dataOut;
                string error;
                // The user name goes as the only element of the login input.
                int resultado = servidor.ProgramLogin(new object[] { args[1] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + resultado + " " + error);

                // Only COMException is caught, so any other failure ends the program after the
                // using block disposes the server object.
                try
                {
                    Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    Console.WriteLine("BuscarFechaServidor: " + e.Message);
                }
            }
        }
    }
}
