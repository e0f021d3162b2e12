/*
 * Interprets a conversation as a flat integer program in which each opcode in Conv.Code is
 * followed by its operands, and string operands are indices into Conv.StringTable. Run executes
 * instructions from the current pointer and pushes speech lines, choices, the actor name and key
 * settings into the ConversationModule. It stops at Pause, Choose or Exit and reports which one it
 * reached. Jump moves the pointer, for instance to the target of a chosen option.
 */
using System;
using Conversation;

namespace Antioch.Base
{
    public class ConversationVM
    {
        private ConversationModule Module;
        private Conversation.Conversation Conv;
        /// <summary>
        /// Starts at 0, so the first Run begins at the first code word.
        /// </summary>
        private int InstrPtr;
        public enum ReturnCode { WaitForInput, MakeChoice, Exit };

        public ConversationVM(ConversationModule Module, Conversation.Conversation Conversation)
        {
            this.Module = Module;
            this.Conv = Conversation;
        }

        public ReturnCode Run()
        {
            while (true)
            {
                OpCode Op = (OpCode)Conv.Code[InstrPtr];
                switch (Op)
                {
                    case OpCode.Display:
                        Module.AddSpeechLine(Conv.StringTable[Conv.Code[InstrPtr + 1]]);
                        InstrPtr += 2;
                        break;
                    case OpCode.Pause:
                        InstrPtr++;
                        // Steps past the Pause before returning, so the next Run resumes on the
                        // following instruction.
                        return ReturnCode.WaitForInput;
                    case OpCode.Goto:
                        InstrPtr = Conv.Code[InstrPtr + 1];
                        break;
                    case OpCode.Option:
                        Module.AddChoice(Conv.StringTable[Conv.Code[InstrPtr + 1]], Conv.Code[InstrPtr + 2]);
                        InstrPtr += 3;
                        break;
                    case OpCode.Choose:
                        // Does not advance the pointer, so a further Run without a Jump stops here
                        // again and returns MakeChoice.
                        return ReturnCode.MakeChoice;

                    case OpCode.Clear:
                        Module.ClearSpeechLines();
                        InstrPtr++;
                        break;
                    case OpCode.Actor:
                        Module.SetActor(Conv.StringTable[Conv.Code[InstrPtr + 1]]);
                        InstrPtr += 2;
                        break;
                    case OpCode.SingleKey:
                        Module.SingleKey = Conv.Code[InstrPtr + 1];
                        InstrPtr += 2;
                        break;

                    case OpCode.Exit:
                        Module.ExitCode = Conv.Code[InstrPtr + 1];
                        return ReturnCode.Exit;

                    default:
                        throw new System.InvalidProgramException();
                }
            }
        }

        internal void Jump(int InstrPtr)
        {
            this.InstrPtr = InstrPtr;
        }
    }
}
