/*
 * Turns one function block of a B12DVM device into a list of Cls_vCode steps. Generate must run
 * first: it selects the block, creates a fresh list and a Cls_vCode_handler given that list, and
 * the private helpers then append opcodes and operands through that shared handler. For most
 * functions, Get_inputs first emits OR and AND steps that combine up to sixteen inputs. Its result
 * is appended to the block's ActionOn text to form the condition operand of the function's own
 * opcode, which therefore comes after those steps. Settings that do not fit the plain fields are
 * read as JSON from the Outputs string.
 */
using System;
using System.Collections.Generic;
using RALVAVIK.Lib.Tools;

namespace RALVAVIK.Lib.Devices.B12
{
    //2020.11.17:測試元jsons 轉 vCode
    //EX: B+6F,02 圖案上有兩個controller,則outputno=0,1 . 
    public class VCodeGenerator
    {
        B12DVM __targetDevice;
        int __funBlock_pos;
        /// <summary>
        /// This is the block chosen by the last Generate call, and every helper reads its inputs
        /// and outputs from it.
        /// </summary>
        FunBlockData __funBlockData;
        /// <summary>
        /// Recreated by each Generate call and bound to that call's Xvcode list, so it writes only
        /// into the most recent result.
        /// </summary>
        public Cls_vCode_handler __vCode_handler;
        /// <summary>
        /// Replaced by a new list on each Generate call, so lists returned earlier are not written
        /// to again.
        /// </summary>
        public List<Cls_vCode> Xvcode { get; set; }
        public VCodeGenerator(B12DVM device)
        {
            __targetDevice = device;
        }
        // vCode generator
        string Get_inputs()
        {
            string finalOutput = string.Empty;
            // Holds the operand that stands for each of the four OR groups: empty, a single input
            // address, or that group's OR storage.
            var singleInputs = new string[4];
            // Holds the indexes of the groups that had at least one input, in group order; its
            // count decides how many AND steps are emitted.
            var __hasParameter = new List<int>();//4 ors 的輸入 排除 empty後 的獨立輸出

            // Inputs are laid out as four groups of four: inputs within a group are ORed, and the
            // groups are then ANDed. All OR steps are emitted before any AND step.
            for (int ii = 0; ii < 4; ii++)
                Handle_or(ii);//將每個 inputs 產生對應字串,存在 singleInputs

            string storage = __vCode_handler.Fun_storage;

            // Example: group 0 holds A and B, and group 2 holds C. Group 0 emits A OR B into its
            // storage, and group 2 passes C as it is, so one AND of that storage and C goes into
            // Fun_storage, which is returned. With no inputs, the result is empty and nothing is
            // emitted.
            switch (__hasParameter.Count)
            {
                case 0:
                    finalOutput = string.Empty;
                    break;
                case 1:
                    finalOutput = singleInputs[__hasParameter[0]];
                    break;
                case 2:
                    __vCode_handler.Append_OpCode3(OpCode.xAnd, singleInputs[__hasParameter[0]], singleInputs[__hasParameter[1]], storage);
                    finalOutput = storage;
                    break;
                case 3:
                    __vCode_handler.Append_OpCode3(OpCode.xAnd, singleInputs[__hasParameter[0]], singleInputs[__hasParameter[1]], storage);
                    // Each further group is ANDed into the same storage, which serves as both
                    // source and destination.
                    __vCode_handler.Append_OpCode3(OpCode.xAnd, singleInputs[__hasParameter[2]], storage, storage);
                    finalOutput = storage;
                    break;
                case 4:
                    __vCode_handler.Append_OpCode3(OpCode.xAnd, singleInputs[__hasParameter[0]], singleInputs[__hasParameter[1]], storage);
                    __vCode_handler.Append_OpCode3(OpCode.xAnd, singleInputs[__hasParameter[2]], storage, storage);
                    __vCode_handler.Append_OpCode3(OpCode.xAnd, singleInputs[__hasParameter[3]], storage, storage);
                    finalOutput = storage;
                    break;
            }
            // The local functions below are declared after the return but can be called above it;
            // they capture singleInputs and __hasParameter.
            return finalOutput;

            #region hAndle_or

            List<string> Parse_orInputs(int or_num)
            {
                var containValidvalue = new List<string>();
                for (int ii = 0; ii < 4; ii++)
                {
                    // Inputs must hold at least 16 entries. Null, empty and whitespace-only
                    // entries are skipped, so an entry list of A, blank, B counts as two inputs.
                    if (!string.IsNullOrWhiteSpace(__funBlockData.Inputs[4 * or_num + ii]))
                        containValidvalue.Add(__funBlockData.Inputs[4 * or_num + ii]);
                }

                return containValidvalue;
            }
            void Handle_or(int or_num)
            {
                string orStorage = Cls_vCode_handler.Get_or_storage(or_num);
                List<string> containValidvalue = Parse_orInputs(or_num);
                switch (containValidvalue.Count)
                {
                    case 0:
                        singleInputs[or_num] = string.Empty;
                        break;
                    // A single input needs no OR step, so its address is used directly and the
                    // group storage is left unwritten.
                    case 1:
                        singleInputs[or_num] = containValidvalue[0];
                        __hasParameter.Add(or_num);
                        break;
                    case 2:
                        __vCode_handler.Append_OpCode3(OpCode.X_Or, containValidvalue[0], containValidvalue[1], orStorage);
                        singleInputs[or_num] = orStorage;
                        __hasParameter.Add(or_num);
                        break;
                    case 3:
                        __vCode_handler.Append_OpCode3(OpCode.X_Or, containValidvalue[0], containValidvalue[1], orStorage);
                        // The third and fourth inputs are ORed into the running result kept in the
                        // same storage.
                        __vCode_handler.Append_OpCode3(OpCode.X_Or, containValidvalue[2], orStorage, orStorage);
                        singleInputs[or_num] = orStorage;
                        __hasParameter.Add(or_num);
                        break;
                    case 4:
                        __vCode_handler.Append_OpCode3(OpCode.X_Or, containValidvalue[0], containValidvalue[1], orStorage);
                        __vCode_handler.Append_OpCode3(OpCode.X_Or, containValidvalue[2], orStorage, orStorage);
                        __vCode_handler.Append_OpCode3(OpCode.X_Or, containValidvalue[3], orStorage, orStorage);
                        singleInputs[or_num] = orStorage;
                        __hasParameter.Add(or_num);
                        break;
                }
            }

            # endregion
        }
        /// <summary>
        /// Emits the opcode followed by Input_r, Input_s and Outputs as addresses, in that order.
        /// The RS, AND and OR blocks use it and ignore ActionOn and the sixteen grouped inputs.
        /// </summary>
        void Generate_rsAlike(int opCode)
        {
            __vCode_handler.Append_fun(opCode);
            __vCode_handler.Append_addr(__funBlockData.Input_r);
            __vCode_handler.Append_addr(__funBlockData.Input_s);
            __vCode_handler.Append_addr(__funBlockData.Outputs);
        }

        /// <summary>
        /// Shared by the master and master-toggle functions, which differ only in the opening
        /// opcode passed in.
        /// </summary>
        void Generate_masterAlike(int opCode)
        {
            //或取actionOn
            var actionOn = __funBlockData.ActionOn + Get_inputs();

            // Outputs holds JSON with the bit lists (DT_bit) and the word lists (DT_word).
            var data = RALVAVIK.Lib.Tools.Tools_sFun.From_json<FunMasterData>(__funBlockData.Outputs);

            //1:  MASTER & MASTERT FUNCTION
            __vCode_handler.Append_fun(opCode);
            __vCode_handler.Append_addr(actionOn);

            //2:  on ,off ,toggle
            data.DT_bit.Update_list();
            // After Update_list, each non-empty list emits its marker opcode followed by its
            // addresses, and empty lists emit nothing. The end marker is always written, even when
            // all three lists are empty.
            if (data.DT_bit.On_list.Count > 0)
            {
                __vCode_handler.Append_fun(OpCode.xMaster_on_list);//ON
                foreach (string atXAddr in data.DT_bit.On_list)
                    __vCode_handler.Append_addr(atXAddr);
            }
            if (data.DT_bit.Off_list.Count > 0)
            {
                __vCode_handler.Append_fun(OpCode.xMaster_off_list);//OFF
                foreach (string atXAddr in data.DT_bit.Off_list)
                    __vCode_handler.Append_addr(atXAddr);
            }
            if (data.DT_bit.Toggle_list.Count > 0)
            {
                __vCode_handler.Append_fun(OpCode.xMaster_toggle_list);//Toggle
                foreach (string atXAddr in data.DT_bit.Toggle_list)
                    __vCode_handler.Append_addr(atXAddr);
            }
            __vCode_handler.Append_fun(OpCode.xMaster_end_List);//break;

            //3:MOVE & LOAD
            data.DT_word.Update_list();
            if (data.DT_word.Load_list.Count > 0)
            {
                // Each load entry becomes its own xLoad step with the same condition, the constant
                // and the target word, and all loads are written before any move.
                foreach (var ans in data.DT_word.Load_list)
                {
                    __vCode_handler.Append_fun(OpCode.xLoad);
                    __vCode_handler.Append_addr(actionOn);
                    // Word_load is text converted by Cls_numStr.ToInt16, and the original text is
                    // passed along after "data:".
                    int num = Cls_numStr.ToInt16(ans.Word_load);
                    __vCode_handler.Append_num(num, "data:" + ans.Word_load);
                    __vCode_handler.Append_addr_word(ans.Word_output);
                }
            }
            if (data.DT_word.Move_list.Count > 0)
            {
                // Each move copies Word_input to Word_output under the same condition.
                foreach (var ans in data.DT_word.Move_list)
                {
                    __vCode_handler.Append_fun(OpCode.xMov);
                    __vCode_handler.Append_addr(actionOn);
                    __vCode_handler.Append_addr_word(ans.Word_input);
                    __vCode_handler.Append_addr_word(ans.Word_output);

                }
            }
        }
        /// <summary>
        /// Selects the block at funBlock_pos, so the position must be valid for FunBlocks; the
        /// returned list holds only that block's steps.
        /// </summary>
        public List<Cls_vCode> Generate(int funBlock_pos)
        {
            __funBlock_pos = funBlock_pos;
            __funBlockData = __targetDevice.FunBlocks[__funBlock_pos];//just alias
            Xvcode = new List<Cls_vCode>();
            __vCode_handler = new Cls_vCode_handler(__targetDevice, __funBlock_pos, Xvcode);
            switch (__funBlockData.Fun)
            {
                // A block without a function, or with a Fun value not handled below, yields an
                // empty list.
                case FunEnum.none_fun://此funBlock沒有功能
                    break;
                case FunEnum.push_fun:
                    {
                        // Get_inputs runs before Append_OpCode2, so its OR/AND steps come before
                        // the bell step in the list.
                        string actionOn = __funBlockData.ActionOn + Get_inputs();

                        __vCode_handler.Append_OpCode2(OpCode.xBell, actionOn, __funBlockData.Outputs);

                        break;
                    }
                case FunEnum.toggle_fun:
                    {
                        string actionOn = __funBlockData.ActionOn + Get_inputs();

                        __vCode_handler.Append_OpCode2(OpCode.xToggle, actionOn, __funBlockData.Outputs);

                        break;
                    }
                case FunEnum.msg_fun:
                    {
                        string actionOn = __funBlockData.ActionOn + Get_inputs();

                        // The message data read from JSON writes its own steps through the shared
                        // handler, using the combined condition.
                        var msgData =RALVAVIK.Lib.Tools.Tools_sFun.From_json<FunMsgData>(__funBlockData.Outputs);
                        msgData.Generate_vCode(actionOn, __vCode_handler);
                        break;
                    }
                case FunEnum.rs_fun:
                    Generate_rsAlike(OpCode.xRS);
                    break;
                case FunEnum.and_fun:
                    Generate_rsAlike(OpCode.xAnd);
                    break;
                case FunEnum.or_fun:
                    Generate_rsAlike(OpCode.X_Or); break;
                case FunEnum.xor_fun:
                    // XOR writes the same three-address sequence as Generate_rsAlike, but inline.
                    __vCode_handler.Append_fun(OpCode.xXOR);
                    __vCode_handler.Append_addr(__funBlockData.Input_r);
                    __vCode_handler.Append_addr(__funBlockData.Input_s);
                    __vCode_handler.Append_addr(__funBlockData.Outputs);
                    break;
                case FunEnum.not_fun:
                    // NOT uses only Input_r and Outputs.
                    __vCode_handler.Append_fun(OpCode.xNOT);
                    __vCode_handler.Append_addr(__funBlockData.Input_r);
                    __vCode_handler.Append_addr(__funBlockData.Outputs);
                    break;
                case FunEnum.master_fun://save into output .json 
                    {//2020.11.30: outputs json字串是邊界, 再透過 tool_sfun化是有效性質判斷路徑
                        Generate_masterAlike(OpCode.xMaster);
                    }
                    break;
                case FunEnum.master_toggle_fun://save into output .json 
                    {
                        Generate_masterAlike( OpCode.xMaster_toggle);
                      
                    }
                    break;
                case FunEnum.load_fun://save into output .json 
                    {
                        string actionOn = __funBlockData.ActionOn + Get_inputs();

                        var data = RALVAVIK.Lib.Tools.Tools_sFun.From_json<FunLoadData>(__funBlockData.Outputs);
                        // As in the master load path, the condition address follows the opcode.
                        __vCode_handler.Append_fun(OpCode.xLoad);
                        __vCode_handler.Append_addr(actionOn);
                        int num = Cls_numStr.ToInt16(data.Word_load);
                        __vCode_handler.Append_num(num, "data:" + data.Word_load);
                        __vCode_handler.Append_addr_word(data.Word_output);

                    }
                    break;

                case FunEnum.mov_fun://save into output .json 
                    {
                        string actionOn = __funBlockData.ActionOn + Get_inputs();

                        var data = RALVAVIK.Lib.Tools.Tools_sFun.From_json<FunMoveData>(__funBlockData.Outputs);
                        __vCode_handler.Append_fun(OpCode.xMov);
                        __vCode_handler.Append_addr(actionOn);
                        __vCode_handler.Append_addr_word(data.Word_input);
                        __vCode_handler.Append_addr_word(data.Word_output);

                    }
                    break;
                case FunEnum.ons_fun:
                    {

                        // The one-shot step takes the combined condition, then the output address.
                        string strOn = __funBlockData.ActionOn + Get_inputs();
                        __vCode_handler.Append_fun(OpCode.xONS);
                        __vCode_handler.Append_addr(strOn);
                        __vCode_handler.Append_addr(__funBlockData.Outputs);
                    }
                    break;
                case FunEnum.toff_fun:
                    {
                        string actionOn = __funBlockData.ActionOn + Get_inputs();
                        // Timer settings come from JSON: the entity number, the preset and the
                        // output address are written in that order after the condition.
                        var data = RALVAVIK.Lib.Tools.Tools_sFun.From_json<FunToffData>(__funBlockData.Outputs);
                        __vCode_handler.Append_fun(OpCode.xTOFF);//TMS邏輯脈衝時間產生函式(固定輸出)
                        __vCode_handler.Append_addr(actionOn);
                        __vCode_handler.Append_num(data.AdvEntity_no, "entity no");
                        __vCode_handler.Append_num(data.Preset, "preset data");
                        __vCode_handler.Append_addr(data.Output);

                    }
                    break;
            }

            return Xvcode;
        }

    }
}
