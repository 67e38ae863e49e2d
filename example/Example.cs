// The desktop COM client's part: connect, log in, run one SQL statement, close.
namespace Example
{
    using System;
    using KNmCuentBD;

    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.Error.WriteLine("usage: Example.exe HOST PORT USER PASSWORD SQL");
                Environment.Exit(2);
            }
            KNmCuent server = new KNmCuent();
            server.Set_Appserver(args[0], args[1]);
            object login;
            string error;
            // The login array holds user then password; the code is 0 when the credentials are
            // accepted and 1 when they are rejected, with the reason in error.
            int code = server.ProgramLogin(new object[] { args[2], args[3] }, out login, out error);
            Console.WriteLine("ProgramLogin: " + code + " " + error);
            if (code != 1)
            {
                object data;
                // The statement goes as a one-element array; the returned count is that array's
                // length, so rows is 1 here.
                int rows = server.EjecutarSQL(new object[] { args[4] }, out data, out error);
                Console.WriteLine("EjecutarSQL: " + rows + " " + string.Join(",", (object[])data));
            }
            server.Dispose();
        }
    }
}
