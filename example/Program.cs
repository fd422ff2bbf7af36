class Program { static void Main(string[] args) { Scenes.RegisterAll(); } }
