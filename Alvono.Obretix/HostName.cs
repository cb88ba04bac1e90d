/*
 * Wraps a computer name and substitutes the local machine name when given an empty string. It
 * exposes the name for display, equality, hashing and ordering, so instances can serve as keys or
 * be sorted.
 */
using System;

namespace Alvono.Obretix
{
	/// <summary>
	/// HostName class encapsulates a particular Win32 computer name.
	/// </summary>
	public class HostName : IComparable
	{
        private string name;

        public HostName()
            : this(string.Empty)
		{
        }

		public HostName(string name)
		{
            // An empty argument, as passed by the parameterless constructor, selects the local
            // machine, so new HostName().IsLocal is true.
            if (name != string.Empty)
                this.name = name;
            else
                this.name = Environment.MachineName;
		}

        #region Capabilities

        public bool IsLocal
        {
            // The comparison ignores letter case, while Equals below compares names exactly, so a
            // name that differs from the machine name only in case counts as local but is not
            // equal to new HostName().
            get { return string.Compare(this.name, Environment.MachineName, true) == 0; }
        }

        #endregion

        public string Name
        {
            get { return this.name; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
                return false;
            HostName that = (HostName)obj;
            return this.name == that.name;
        }

        public override int GetHashCode()
        {
            return this.name.GetHashCode();
        }

        public override string ToString()
        {
            return this.name;
        }

        public int CompareTo(object obj)
        {
            HostName that = obj as HostName;
            return this.name.CompareTo(that != null ? that.name : obj);
        }
    }
}
