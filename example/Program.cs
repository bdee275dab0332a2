using System;
using System.Collections.Generic;
using GaltaLia.ChoBase;

namespace GaltaLia.ChoBase.Example
{
    public class Point
    {
        public int X { get; set; }
        public int Y { get; set; }
    }

    public static class Program
    {
        public static void Main()
        {
            ChoBase.SetS("example.user", "alice", 1, "name");
            ChoBase.SetS("example.user", "bob", 2, "name");
            ChoBase.SetS("example.user", "carol", 3, "name");
            Console.WriteLine("GetS example.user.1.name: " + ChoBase.GetS("example.user", 1, "name"));
#if NETFRAMEWORK
            ChoBase.SetI("example.count", 42);
            Console.WriteLine("GetI example.count: " + ChoBase.GetI("example.count"));
#endif
            ChoBase.SetJ("example.point", new Point { X = 3, Y = 4 });
            var point = ChoBase.GetJ<Point>("example.point");
            Console.WriteLine("GetJ example.point: X=" + point.X + " Y=" + point.Y + " stored as " + ChoBase.GetS("example.point"));
            Console.WriteLine("ScanByKey example.user Asc: " + string.Join(",", ChoBase.ScanByKey("example.user", SortDirections.Asc)));
            Console.WriteLine("ScanByKey example.user Desc: " + string.Join(",", ChoBase.ScanByKey("example.user", SortDirections.Desc)));
            Console.WriteLine("ContainsKey example.user.2.name: " + ChoBase.ContainsKey("example.user", 2, "name"));
            Console.WriteLine("Remove example.user.2.name: " + ChoBase.Remove("example.user", 2, "name"));
            Console.WriteLine("ContainsKey example.user.2.name: " + ChoBase.ContainsKey("example.user", 2, "name"));
            Console.WriteLine("RemoveByKeys example.user.1.name, example.user.3.name: " + ChoBase.RemoveByKeys("example.user.1.name", "example.user.3.name"));
            Console.WriteLine("ScanByKey example.user Asc: " + string.Join(",", ChoBase.ScanByKey("example.user", SortDirections.Asc)));
            try
            {
                ChoBase.GetS("example.user", 1, "name");
            }
            catch (KeyNotFoundException e)
            {
                Console.WriteLine("GetS example.user.1.name: KeyNotFoundException " + e.Message);
            }
        }
    }
}
