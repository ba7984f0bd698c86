/*
 * Finds the start index of the n-th occurrence of a substring.
 */
using System;
using System.Runtime.CompilerServices;
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils
{
    public class StringUtil
    {
        /// <summary>
        /// Occurrences are counted from 1 and never overlap: in "a/b/c", keyWord "/" with times 2
        /// returns 3, and times 3 returns -1.
        /// </summary>
        public static int IndexOf(string str, string keyWord, int times)
        {
            int pos = 0;  //str.indexOf()返回的值
            int num = 0;  //计数器
            while ((pos = str.IndexOf(keyWord, pos)) != -1)
            {
                num++;
                if (times == num)
                {
                    return pos;  //返回索引值
                }
                pos += keyWord.Length;  //索引值加上所选字符串的长度
            }
            return -1;
        }
    }
}
