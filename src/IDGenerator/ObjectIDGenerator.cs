using System;
using CommonUnit.Base;

namespace CommonUnit.IDGenerator 
{
    public class IDGenerateParm
    {
        public string BaseValue
        {
            get;
            set;
        }
        public int IDLength
        {
            get;
            set;
        }
    }

    public class SampleIDGenerator : IIDGenerator
    {
        string IIDGenerator.GeneratNewID(IDGenerateParm parm)
        {
            string result="";
            // Writes defaults back into parm, so the caller's object changes.
            if (StringHelper.IsNullOrEmpty(parm.BaseValue))
                parm.BaseValue = "0";
            int baseInt;
            if(!int.TryParse(parm.BaseValue,out baseInt))
                throw new Exception("参数错误,简单生成器仅能生成数字字符串!");
            if (parm.IDLength == 0)
                parm.IDLength = 5;
            // Adds 10^IDLength and drops the leading digit to zero-pad: length 5, base 41 gives
            // 100042, then "00042". Math.Pow overflows int from length 10, and an ID that reaches
            // 10^IDLength gains a digit: base 99999 gives "100000".
            int r = (int)Math.Pow(10, parm.IDLength);
            r = r + baseInt + 1;
            result = r.ToString().Substring(1);
            if (baseInt + 1 >= (int)Math.Pow(10, parm.IDLength))
                result = (baseInt + 1).ToString();
            return result;
        }
    }
}
