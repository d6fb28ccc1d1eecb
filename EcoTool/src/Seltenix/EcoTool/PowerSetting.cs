/*
 * Holds one power scheme's identifier, name and eight timeout values, four for AC power and four
 * for battery. The values are either copied from a native PROFILE_SCHEME or filled in through
 * properties. Equality compares the name and all eight timeouts but not the scheme identifier, and
 * GetHashCode combines those same fields so that equal settings hash alike. The == and !=
 * operators route through Equals with null handling. PowerSettingsCollection is a plain list of
 * these objects.
 */
using System;
using System.Collections.ObjectModel;
using Seltenix.StarGate.StarGatePrivate;


namespace Seltenix.EcoTool
{
    public class PowerSetting : IEquatable<PowerSetting>
    {
        /// <summary>
        /// The scheme identifier is left out of Equals and GetHashCode, so two schemes with
        /// different ids but the same name and timeouts compare equal.
        /// </summary>
        protected ulong schemeId;
        protected string name;

        /// <summary>
        /// the real decimal value for On AC scenario.
        /// </summary>
        protected uint idleTimeoutAc;
        /// <summary>
        /// The remaining AC timeouts follow the same pattern; values are stored in whatever units
        /// PROFILE_SCHEME supplies, unchanged.
        /// </summary>
        protected uint videoTimeoutAc;
        protected uint diskTimeoutAc;
        protected uint hibernateTimeoutAc;

        /// <summary>
        /// the real decimal value for On Battery scenario.
        /// </summary>
        protected uint idleTimeoutDc;
        protected uint videoTimeoutDc;
        protected uint diskTimeoutDc;
        protected uint hibernateTimeoutDc;


        /// <summary>
        /// Copies each native field one to one with no conversion or range check, so zero or
        /// unusual native values pass through as they are.
        /// </summary>
        public PowerSetting(PROFILE_SCHEME nativeScheme)
        {
            // construct setting with underline powerscheme



            diskTimeoutAc = nativeScheme.diskTimeoutAc;
            diskTimeoutDc = nativeScheme.diskTimeoutDc;

            hibernateTimeoutAc = nativeScheme.hibernateTimeoutAc;
            hibernateTimeoutDc = nativeScheme.hibernateTimeoutDc;

            idleTimeoutAc = nativeScheme.idleTimeoutAc;
            idleTimeoutDc = nativeScheme.idleTimeoutDc;

            name = nativeScheme.name;

            schemeId = nativeScheme.schemeId;

            videoTimeoutAc = nativeScheme.videoTimeoutAc;
            videoTimeoutDc = nativeScheme.videoTimeoutDc;


        }

        /// <summary>
        /// Leaves every timeout and the id at zero and the name null until the properties are set.
        /// </summary>
        public PowerSetting()
        {
        }

        #region IEquatable<PowerScheme> Members

        /// <summary>
        /// Equals to.
        /// </summary>
        /// <param name="setting">PowerSetting</param>
        /// <returns>bool</returns>
        public bool Equals(PowerSetting setting)
        {
            // A null argument is never equal here, even though == treats two nulls as equal before
            // it reaches this method.
            if (object.ReferenceEquals(setting, null))
                return false;

            // The static string.Equals is ordinal and null-safe: two null names match, while a
            // null and a non-null name do not.
            bool retval = string.Equals(name, setting.name);
            bool retval_sub = true;
            // Each comparison can only clear retval, never set it, so one mismatch anywhere makes
            // the result false; all fields are still checked after a mismatch.
            retval_sub = idleTimeoutAc.Equals(setting.idleTimeoutAc);
            if (retval_sub == false)
            {
                retval = false;
            }
            retval_sub = videoTimeoutAc.Equals(setting.videoTimeoutAc);
            if (retval_sub == false)
            {
                retval = false;
            }

            retval_sub = diskTimeoutAc.Equals(setting.diskTimeoutAc);
            if (retval_sub == false)
            {
                retval = false;
            }

            retval_sub = hibernateTimeoutAc.Equals(setting.hibernateTimeoutAc);
            if (retval_sub == false)
            {
                retval = false;
            }

            retval_sub = idleTimeoutDc.Equals(setting.idleTimeoutDc);
            if (retval_sub == false)
            {
                retval = false;
            }

            retval_sub = videoTimeoutDc.Equals(setting.videoTimeoutDc);
            if (retval_sub == false)
            {
                retval = false;
            }

            retval_sub = diskTimeoutDc.Equals(setting.diskTimeoutDc);
            if (retval_sub == false)
            {
                retval = false;
            }

            retval_sub = hibernateTimeoutDc.Equals(setting.hibernateTimeoutDc);
            if (retval_sub == false)
            {
                retval = false;
            }

            // Example: two settings with the same name and identical timeouts, except
            // diskTimeoutDc of 600 against 1200, return false.
            return retval;
        }

        /// <summary>
        /// Runs the same field-by-field comparison as the typed overload when the argument is typed
        /// as object; any argument that is not a PowerSetting, null included, gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // The is test also accepts derived types, so a subclass instance with matching fields
            // compares equal.
            if (obj is PowerSetting)
            {
                PowerSetting setting = (PowerSetting)obj;
                bool retval = string.Equals(name, setting.name);
                bool retval_sub = true;
                retval_sub = idleTimeoutAc.Equals(setting.idleTimeoutAc);
                if (retval_sub == false)
                {
                    retval = false;
                }
                retval_sub = videoTimeoutAc.Equals(setting.videoTimeoutAc);
                if (retval_sub == false)
                {
                    retval = false;
                }

                retval_sub = diskTimeoutAc.Equals(setting.diskTimeoutAc);
                if (retval_sub == false)
                {
                    retval = false;
                }

                retval_sub = hibernateTimeoutAc.Equals(setting.hibernateTimeoutAc);
                if (retval_sub == false)
                {
                    retval = false;
                }

                retval_sub = idleTimeoutDc.Equals(setting.idleTimeoutDc);
                if (retval_sub == false)
                {
                    retval = false;
                }

                retval_sub = videoTimeoutDc.Equals(setting.videoTimeoutDc);
                if (retval_sub == false)
                {
                    retval = false;
                }

                retval_sub = diskTimeoutDc.Equals(setting.diskTimeoutDc);
                if (retval_sub == false)
                {
                    retval = false;
                }

                retval_sub = hibernateTimeoutDc.Equals(setting.hibernateTimeoutDc);
                if (retval_sub == false)
                {
                    retval = false;
                }
                return retval;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // The eight uint timeouts are XORed together and cast to int, and values above
            // int.MaxValue wrap to negative in the default unchecked context. The result is then
            // XORed with the name's hash, or with 0 for a null name. Example: a null name with
            // idleTimeoutAc 5, videoTimeoutAc 3 and all other timeouts 0 gives 5 ^ 3 = 6. The
            // fields are mutable, so changing one after the object has been added to a hash-based
            // collection makes it unfindable there.
            return (name == null ? 0 : name.GetHashCode()) ^ (int)(idleTimeoutAc ^ videoTimeoutAc ^ diskTimeoutAc ^ hibernateTimeoutAc ^
                idleTimeoutDc ^ videoTimeoutDc ^ diskTimeoutDc ^ hibernateTimeoutDc);
        }

        public static bool operator ==(PowerSetting a, PowerSetting b)
        {
            // Testing a by reference keeps this operator from calling itself; two nulls are equal,
            // and null against non-null is not.
            if (object.ReferenceEquals(a, null))
                return object.ReferenceEquals(b, null);
            return a.Equals(b);
        }

        public static bool operator !=(PowerSetting a, PowerSetting b)
        {
            return !(a == b);
        }
        #endregion

        #region properties
        /// <summary>
        /// get schemeId
        /// </summary>
        public ulong SchemeID
        {
            set
            {
                // The id can change freely because it plays no part in equality or hashing.
                schemeId = value;
            }

            get
            {
                return schemeId;
            }
        }

        /// <summary>
        /// get name
        /// </summary>
        public string Name
        {
            set
            {
                // Name, like each timeout setter below, feeds Equals and GetHashCode.
                name = value;
            }

            get
            {
                return name;
            }
        }

        /// <summary>
        /// idleTimeOut On AC
        /// </summary>
        public uint IdleTimeoutAc
        {
            set
            {
                idleTimeoutAc = value;
            }

            get
            {
                return idleTimeoutAc;
            }
        }

        /// <summary>
        /// video On AC
        /// </summary>
        public uint VideoTimeoutAc
        {
            set
            {
                videoTimeoutAc = value;
            }

            get
            {
                return videoTimeoutAc;
            }
        }


        /// <summary>
        /// diskTimeOut On AC
        /// </summary>
        public uint DiskTimeoutAc
        {
            set
            {
                diskTimeoutAc = value;
            }

            get
            {
                return diskTimeoutAc;
            }
        }

        /// <summary>
        /// hibernateTimoout On AC
        /// </summary>
        public uint HibernateTimeoutAc
        {
            set
            {
                hibernateTimeoutAc = value;
            }

            get
            {
                return hibernateTimeoutAc;
            }
        }

        /// <summary>
        /// idleTimeOut On Dc
        /// </summary>
        public uint IdleTimeoutDc
        {
            set
            {
                idleTimeoutDc = value;
            }

            get
            {
                return idleTimeoutDc;
            }
        }

        /// <summary>
        /// video On DC
        /// </summary>
        public uint VideoTimeoutDc
        {
            set
            {
                videoTimeoutDc = value;
            }

            get
            {
                return videoTimeoutDc;
            }
        }

        /// <summary>
        /// diskTimeOut On DC
        /// </summary>
        public uint DiskTimeoutDc
        {
            set
            {
                diskTimeoutDc = value;
            }

            get
            {
                return diskTimeoutDc;
            }
        }

        /// <summary>
        /// hibernateTimoout On DC
        /// </summary>
        public uint HibernateTimeoutDc
        {
            set
            {
                hibernateTimeoutDc = value;
            }

            get
            {
                return hibernateTimeoutDc;
            }
        }

        #endregion
    }

    /// <summary>
    /// Adds nothing to Collection&lt;PowerSetting&gt;, so duplicates and null entries are accepted.
    /// Contains and IndexOf use the Equals above, so two entries that differ only in SchemeID count
    /// as the same.
    /// </summary>
    public class PowerSettingsCollection : Collection<PowerSetting>
    {
    }
}
