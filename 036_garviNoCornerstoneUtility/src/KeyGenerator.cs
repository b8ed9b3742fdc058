/*
 * Builds a key of nine dash-separated groups from an expiry date, a customer id, a string of
 * module letters and a seat number, putting their characters at fixed positions among random
 * digits and uppercase letters. Generate first stores its inputs in fields, then calls the nine
 * group builders in order. Each builder and each random draw adds to the shared running sum.
 * AddCheckDigit runs last and appends sum modulo 7 to the sixth group, so every step that changes
 * sum must finish before it.
 */
#region Using Directives

using System;
using System.Linq;
using System.Security.Cryptography;

#endregion

namespace garviNo.Cornerstone.Utility
{
    public class KeyGenerator
    {
        #region Enums
        #endregion

        #region Delegates
        #endregion

        #region Events
        #endregion

        #region Methods

        #region Constructors

        public KeyGenerator(string serialKey)
        {
            // NextRandom draws all of its random bytes from this generator.
            rand = RandomNumberGenerator.Create();
        }

        #endregion

        #region Properties
        #endregion

        /// <summary>
        /// custId must have at least seven characters, since positions 0 to 6 are read; a shorter
        /// one makes Substring throw ArgumentOutOfRangeException. expDate.Year must have four
        /// digits for the year lookups. Module letters are matched case-sensitively.
        /// </summary>
        public string Generate(DateTime expDate, string custId, string modules, int MLESeatNumber)
        {
            string key = string.Empty;

            // Pads to two digits so both positions can be read later: day 7 becomes "07", which
            // Generate5thGroup emits as "7" and then "0".
            day = (expDate.Day.ToString().Length >= 2) ? expDate.Day.ToString() : "0" + expDate.Day.ToString();
            month = (expDate.Month.ToString().Length >= 2) ? expDate.Month.ToString() : "0" + expDate.Month.ToString();
            year = expDate.Year.ToString();
            
            this.custId = custId;
            this.modules = modules;
            this.MLESeatNumber = MLESeatNumber;

            // C# evaluates this concatenation left to right, so the groups are built, and sum is
            // updated, in order from the first group to the ninth.
            key = Generate1stGroup() + "-" + Generate2ndGroup() + "-" + Generate3rdGroup() + "-" + Generate4thGroup() + "-" + Generate5thGroup() + "-" + Generate6thGroup() + "-" + Generate7thGroup() + "-" + Generate8thGroup() + "-" + Generate9thGroup();

            key = AddCheckDigit(key);

            return key;
        }

        private string Generate1stGroup()
        {
            string[] groupOne = new string[5];

            groupOne[0] = GetRandomCharacter();
            groupOne[1] = GetRandomCharacter();
            groupOne[2] = "C";
            sum += 67;
            groupOne[3] = custId.Substring(2, 1);
            // char.GetNumericValue gives the digit's value for '0' to '9' and -1 for a non-numeric
            // character, so a letter in custId adds -1.
            sum += (int)char.GetNumericValue(Char.Parse(groupOne[3]));
            groupOne[4] = GetRandomCharacter();

            return string.Join("", groupOne);
        }

        private string Generate2ndGroup()
        {
            string[] superChar = new string[5];

            superChar[0] = "P";
            sum += 80;
            superChar[1] = GetRandomCharacter();
            superChar[2] = custId.Substring(3, 1);
            sum += (int)char.GetNumericValue(Char.Parse(superChar[2]));
            superChar[3] = custId.Substring(4, 1);
            sum += (int)char.GetNumericValue(Char.Parse(superChar[3]));
            superChar[4] = GetRandomCharacter();

            return string.Join("", superChar);
        }

        private string Generate3rdGroup()
        {
            string[] generalChars = new string[5];

            generalChars[0] = year.Substring(0, 1);
            sum += (int)char.GetNumericValue(Char.Parse(generalChars[0]));

            // This position shows "M" exactly when modules contains 'M'; otherwise a random
            // character other than "M" fills it. Either way the next line adds its numeric value,
            // -1 for a letter, on top of any code GetRandomCharacter already added.
            generalChars[1] = modules.Contains('M') ? "M" : GetRandomCharacter("M");
            sum += (int)char.GetNumericValue(Char.Parse(generalChars[1]));

            generalChars[2] = modules.Contains('B') ? "B" : GetRandomCharacter("B");
            sum += (int)char.GetNumericValue(Char.Parse(generalChars[2]));

            generalChars[3] = GetRandomCharacter();
            
            generalChars[4] = custId.Substring(6, 1);
            sum += (int)char.GetNumericValue(Char.Parse(generalChars[4]));

            return string.Join("", generalChars);
        }

        private string Generate4thGroup()
        {
            string[] admChars = new string[5];

            admChars[0] = GetRandomCharacter();
            
            admChars[1] = year.ToString().Substring(1, 1);
            sum += (int)char.GetNumericValue(Char.Parse(admChars[1]));

            admChars[2] = GetRandomCharacter();

            admChars[3] = GetRandomCharacter();

            admChars[4] = custId.Substring(0, 1);
            sum += (int)char.GetNumericValue(Char.Parse(admChars[4]));

            return string.Join("", admChars);
        }

        private string Generate5thGroup()
        {
            string[] emergChars = new string[5];

            // The day's two digits are written units first: "27" yields "7" and then "2".
            emergChars[0] = day.ToString().Substring(1, 1);
            sum += (int)char.GetNumericValue(Char.Parse(emergChars[0]));

            emergChars[1] = day.ToString().Substring(0, 1);
            sum += (int)char.GetNumericValue(Char.Parse(emergChars[1]));

            emergChars[2] = GetRandomCharacter();

            emergChars[3] = GetRandomCharacter();

            emergChars[4] = year.ToString().Substring(2, 1);
            sum += (int)char.GetNumericValue(Char.Parse(emergChars[4]));

            return string.Join("", emergChars);
        }

        private string Generate6thGroup()
        {
            // Only four slots are filled. envChars[4] stays null, which string.Join writes as
            // empty, so this group has four characters until AddCheckDigit appends the fifth.
            string[] envChars = new string[5];

            envChars[0] = GetRandomCharacter();

            envChars[1] = modules.Contains('L') ? "L" : GetRandomCharacter("L");
            sum += (int)char.GetNumericValue(Char.Parse(envChars[1]));

            envChars[2] = month.ToString().Substring(0, 1);
            sum += (int)char.GetNumericValue(Char.Parse(envChars[2]));

            envChars[3] = month.ToString().Substring(1, 1);
            sum += (int)char.GetNumericValue(Char.Parse(envChars[3]));

            return string.Join("", envChars);
        }

        private string Generate7thGroup()
        {
            string[] focChar = new string[5];

            focChar[0] = custId.Substring(1, 1);
            sum += (int)char.GetNumericValue(Char.Parse(focChar[0]));

            focChar[1] = GetRandomCharacter();

            focChar[2] = GetRandomCharacter();

            focChar[3] = custId.Substring(5, 1);
            sum += (int)char.GetNumericValue(Char.Parse(focChar[3]));

            focChar[4] = GetRandomCharacter();

            return string.Join("", focChar);
        }

        private string Generate8thGroup()
        {
            string[] modChars = new string[5];

            modChars[0] = modules.Contains('I') ? "I" : GetRandomCharacter("I");
            sum += (int)char.GetNumericValue(Char.Parse(modChars[0]));
            
            modChars[1] = modules.Contains('W') ? "W" : GetRandomCharacter("W");
            sum += (int)char.GetNumericValue(Char.Parse(modChars[1]));

            modChars[2] = modules.Contains('A') ? "A" : GetRandomCharacter("A");
            sum += (int)char.GetNumericValue(Char.Parse(modChars[2]));

            modChars[3] = year.ToString().Substring(3, 1);
            sum += (int)char.GetNumericValue(Char.Parse(modChars[3]));

            modChars[4] = GetRandomCharacter();

            return string.Join("", modChars);
        }

        private string Generate9thGroup()
        {
            string[] mleChars = new string[5];

            // Formats the seat number as uppercase hexadecimal padded to five digits, and the
            // lines below write those digits in reverse. Seat 300 gives "0012C", so the group is
            // "C2100" and adds -1+2+1+0+0 = 2 to sum.
            string num = MLESeatNumber.ToString("X5");
            

            mleChars[0] = num.Substring(4, 1);
            sum += (int)char.GetNumericValue(Char.Parse(mleChars[0]));

            mleChars[1] = num.Substring(3, 1);
            sum += (int)char.GetNumericValue(Char.Parse(mleChars[1]));

            mleChars[2] = num.Substring(2, 1);
            sum += (int)char.GetNumericValue(Char.Parse(mleChars[2]));

            mleChars[3] = num.Substring(1, 1);
            sum += (int)char.GetNumericValue(Char.Parse(mleChars[3]));

            mleChars[4] = num.Substring(0, 1);
            sum += (int)char.GetNumericValue(Char.Parse(mleChars[4]));

            return string.Join("", mleChars);
        }

        /// <summary>
        /// Draws until the code falls in one of the two ranges that Convert.ToChar turns into a
        /// digit or an uppercase letter, and the character differs from excludedCharacter. The
        /// accepted code itself, not a digit value, is added to sum.
        /// </summary>
        private string GetRandomCharacter(string excludedCharacter)
        {
            string rndChar = string.Empty;

            int LOW_MIN = 48;
            int LOW_MAX = 57;

            int UP_MIN = 65;
            int UP_MAX = 90;

            int tempVal;

            bool blnLoop = true;

            while (blnLoop)
            {
                // NextRandom returns a value from 48 up to but not including 90. Codes that fall
                // between the two ranges fail the check below and are drawn again.
                tempVal = NextRandom(LOW_MIN, UP_MAX);

                if ((tempVal >= LOW_MIN && tempVal <= LOW_MAX) || (tempVal >= UP_MIN && tempVal <= UP_MAX))
                {
                    if (Convert.ToChar(tempVal).ToString() != excludedCharacter)
                    {
                        sum += tempVal;
                        rndChar = Convert.ToChar(tempVal).ToString();
                        blnLoop = false;
                    }
                }
            }

            return rndChar;
        }

        private string GetRandomCharacter()
        {
            string rndChar = string.Empty;

            int LOW_MIN = 48;
            int LOW_MAX = 57;

            int UP_MIN = 65;
            int UP_MAX = 90;

            int tempVal;

            bool blnLoop = true;

            while (blnLoop)
            {
                tempVal = NextRandom(LOW_MIN, UP_MAX);

                if ((tempVal >= LOW_MIN && tempVal <= LOW_MAX) || ((tempVal >= UP_MIN && tempVal <= UP_MAX)))
                {
                    sum += tempVal;
                    rndChar = Convert.ToChar(tempVal).ToString();
                    blnLoop = false;
                }
            }

            return rndChar;
        }

        /// <summary>
        /// Returns a value of at least minValue and below maxValue. Values at or above limit are
        /// drawn again so that every remainder is equally likely: for range 42, uint.MaxValue % 42
        /// is 3, so limit is 4294967292 and only the top four of the 2^32 values are rejected.
        /// </summary>
        private int NextRandom(int minValue, int maxValue)
        {
            uint range = (uint)(maxValue - minValue);
            uint limit = uint.MaxValue - (uint.MaxValue % range);
            byte[] buffer = new byte[4];
            uint value;

            do
            {
                rand.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);

            return (int)(minValue + (value % range));
        }

        private string AddCheckDigit(string result)
        {
            // The key splits into nine parts, and index 5 is the sixth group, the one built a
            // character short.
            string[] final = result.Split('-');

            // Each random character adds at least 48, so sum is positive here and sum % 7 is a
            // single digit from 0 to 6.
            final[5] = final[5] + (sum % 7).ToString();

            result = string.Join("-", final);

            return result;
        }

        #endregion

        #region Fields and Consts

        /// <summary>
        /// Generate sets these before any group method runs; the group methods read them instead of
        /// taking parameters.
        /// </summary>
        string day;
        string month;
        string year;
        string custId;
        string modules;
        Int32 MLESeatNumber;

        private RandomNumberGenerator rand;
        /// <summary>
        /// sum is zero only when the instance is created. A second Generate call on the same
        /// instance starts from the previous total, so its check digit depends on the earlier
        /// calls.
        /// </summary>
        private int sum = 0;
        
        #endregion
    }
}
