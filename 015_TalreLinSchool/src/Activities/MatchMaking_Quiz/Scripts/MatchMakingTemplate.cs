/*
 * Plain config record of a Name, two Rep strings, an Error flag and a Timer string, with no logic.
 */
namespace TalreLin.School.Activities.MatchMaking_Quiz.Scripts
{
    public class MatchMakingTemplate : IConfig
    {
        public string Name { get; set; }
        public string Rep1 { get; set; }
        public string Rep2 { get; set; }
        public bool Error { get; set; }
        public string Timer { get; set; }
    }
}
