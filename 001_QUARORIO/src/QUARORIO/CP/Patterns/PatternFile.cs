/*
 * A singly linked list of files, each holding its name and a list of parts, from which the part at
 * one position can be gathered across every file in the chain.
 */
using System;
using System.Collections.Generic;


namespace QUARORIO.CP.Patterns
{
    public class PatternFile
    {

        private PatternFile m_next;
        private string m_fileName = string.Empty;
        private List<string> m_parts = new List<string>();

        public PatternFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                m_fileName = fileName;
            }
            m_parts.Clear();

        }

        ~PatternFile()
        {
            Clear();
        }

        public bool IsEmpty()
        {
            if (m_parts.Count <= 0)
            {
                return true;
            }
            return false;
        }


        public string GetFileName()
        {
            return m_fileName;
        }

        /// <summary>
        /// Appends file at the end of the chain by walking m_next recursively.
        /// </summary>
        public bool Set(PatternFile file)
        {
            if (file == null)
            {
                return false;
            }

            if (m_next != null)
            {
                return m_next.Set(file);
            }

            m_next = file;
            return true;
        }

        public void Clear()
        {
            m_fileName = string.Empty;
            m_parts.Clear();

            if (m_next != null)
            {
                m_next = null;
            }
        }

        /// <summary>
        /// Adds the part at pos from this file and then from each following one; fails at the first
        /// file without a non-empty part there, keeping what was already added.
        /// </summary>
        public bool GetPart(int pos, ref List<string> parts)
        {

            int n = m_parts.Count;
            if (n <= 0 || pos >= n)
            {
                return false;
            }

            string str = m_parts[pos];

            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            parts.Add(str);
            str = string.Empty;

            if (m_next != null)
            {
                return m_next.GetPart(pos, ref parts);
            }
            return true;

        }

        /// <summary>
        /// Parts can be set only once: a file that already has parts refuses, and an empty list
        /// fails after being stored. The given list is copied.
        /// </summary>
        public bool SetParts(List<string> parts)
        {

            if (!IsEmpty())
            {
                parts = new List<string>();
                return false;
            }

            m_parts.Clear();
            m_parts = new List<string>(parts);

            if (m_parts.Count <= 0)
            {
                return false;
            }

            return true;
        }
    }


}
