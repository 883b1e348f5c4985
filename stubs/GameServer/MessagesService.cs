// Plain stand-in for the game server's inbox: the messages and prizes sent to the player; none unless a test adds some.
using System.Collections.Generic;

namespace TabTale
{
    public class MessagesService
    {
        public List<string> messages = new List<string>();
        public List<string> prizes = new List<string>();
    }
}
