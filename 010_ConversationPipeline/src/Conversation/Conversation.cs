/*
 * Defines the opcode numbers written into compiled code and the compiled conversation, which holds
 * that flat int code plus its actor, exit-point and string tables.
 */
namespace Conversation
{   
    public enum OpCode
    {
        Display = 0,
        Pause   = 1,
        Goto    = 2,
        Option  = 3,
        Choose  = 4,
        Exit    = 5,
        Clear   = 6,
        Actor   = 7,
        SingleKey = 8
    }

    /// <summary>
    /// The compiled form of a conversation.
    /// </summary>
    public class Conversation
    {
        public string[] Actors;
        public string[] ExitPoints;
        public string[] StringTable;
        public int[] Code;
    }
}
