/*
 * Holds one registry item passed to a validation callback: a subkey with only its path, or a value
 * with its path, source release and data stored in one of three typed fields chosen by runtime
 * type.
 */
using System;

namespace CustomMigrator
{
    public class RegEntry
    {
        public string sSrcRelease;
        public string sKey;
        public enum Type
        {
            SubNode,
            Value
        }
        public Type eType;
        public enum ValType
        {
            Unknown,
            String,
            DWord,
            Binary
        }
        public ValType eValType;
        public string sStringVal;
        public int nDWordVal;
        public byte[] aArrayVal;

        public RegEntry(string sRelease, string sValueName, object oValue)
        {
            sSrcRelease = sRelease;
            sKey = sValueName;
            eType = Type.Value;

            // Matching is on the exact runtime type, and oValue must not be null. Any other type,
            // such as string[] or long, leaves eValType at its default Unknown and no data field
            // set.
            if (oValue.GetType() == typeof(Int32))
            {
                unchecked
                { 
                    nDWordVal = (int)oValue;
                }
                eValType = ValType.DWord;
            }
            else if (oValue.GetType() == typeof(string))
            {
                sStringVal = (string)oValue;
                eValType = ValType.String;
            }
            else if (oValue.GetType() == typeof(byte[]))
            {
                aArrayVal = (byte[])oValue;
                eValType = ValType.Binary;
            }
        }

        /// <summary>
        /// Subkey entries leave sSrcRelease and every data field unset.
        /// </summary>
        public RegEntry(string sSubNodeName)
        {
            sKey = sSubNodeName;
            eType = Type.SubNode;
        }
    }
}
