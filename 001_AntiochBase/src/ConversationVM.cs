/*
 * Interprets a conversation's integer code array, feeding speech lines and choices into the
 * conversation module until it reaches an instruction that needs the player or ends the talk. Run
 * resumes from the saved instruction pointer, so the module calls it again after each pause. After
 * a MakeChoice result the module must call Jump first, because Run does not step past that
 * instruction and would return MakeChoice again.
 */
using System;
using Conversation;

namespace Antioch.Base
{
    /// <summary>
    /// Virtual machine that processes a conversation.
    /// </summary>
    public class ConversationVM
    {
        private ConversationModule Module;
        private Conversation.Conversation Conv;
        /// <summary>
        /// Defaults to 0, so the first Run starts at the first instruction in Code.
        /// </summary>
        private int InstrPtr;

        public ConversationVM(ConversationModule Module, Conversation.Conversation Conversation)
        {
            this.Module = Module;
            this.Conv = Conversation;
        }

        public ReturnCode Run()
        {
            while (true)
            {
                // Operands follow the opcode inline: PushSpeechLine takes a string-table index,
                // PushChoice takes a string index and a code value, Exit takes an exit code and
                // Jump takes an absolute target. Each case skips the opcode plus its operands,
                // except MakeChoice and Exit, which leave the pointer in place.
                switch (((OpCode)Conv.Code[InstrPtr]))
                {
                    case OpCode.PushSpeechLine:
                        Module.AddSpeechLine(Conv.StringTable[Conv.Code[InstrPtr + 1]]);
                        InstrPtr += 2;
                        break;
                    case OpCode.PushChoice:
                        Module.AddChoice(Conv.StringTable[Conv.Code[InstrPtr + 1]], Conv.Code[InstrPtr + 2]);
                        InstrPtr += 3;
                        break;
                    case OpCode.WaitForInput:
                        InstrPtr++;
                        return ReturnCode.WaitForInput;
                    case OpCode.MakeChoice:
                        return ReturnCode.MakeChoice;
                    case OpCode.Exit:
                        Module.ExitCode = Conv.Code[InstrPtr + 1];
                        return ReturnCode.Exit;
                    case OpCode.Jump:
                        InstrPtr = Conv.Code[InstrPtr +1];
                        break;
                    case OpCode.ClearSpeechLines:
                        Module.ClearSpeechLines();
                        InstrPtr++;
                        break;
                    default:
                        throw new System.InvalidProgramException();
                }
            }
        }
        
		internal void Jump(int InstrPtr)
		{
			this.InstrPtr = InstrPtr;
		}

        public enum ReturnCode
        {
            WaitForInput,
            MakeChoice,
            Exit
        }
    }
}
