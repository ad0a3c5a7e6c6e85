/*
 * Generates a random password from the chosen size and character kinds, and exposes the options
 * and the result as bindable properties. Calculate, run by GenerateCommand, first reserves one
 * random position for each enabled kind and fills the rest with kinds drawn from the enabled set.
 * It then turns each position into a character of its kind, using RandomNumberGenerator
 * throughout. IsEnabled maps the kind numbers 1 to 4 onto the Lowercase, Uppercase, Numbers and
 * Symbols flags, and OK marks the result as accepted and navigates back.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Crypta.Cross
{
    class GeneratePasswordViewModel : BaseViewModel
    {
        int _size = 16;
        bool _lowercase = true;
        bool _uppercase = true;
        bool _numbers = true;
        bool _symbols = true;
        string _password = "";

        public ICommand OKCommand;
        public ICommand GenerateCommand;

        public int Size
        {
            get { return _size; }
            set { Set(ref _size, value); }
        }
        public bool Lowercase
        {
            get { return _lowercase; }
            set { Set(ref _lowercase, value); }
        }
        public bool Uppercase
        {
            get { return _uppercase; }
            set { Set(ref _uppercase, value); }
        }
        public bool Numbers
        {
            get { return _numbers; }
            set { Set(ref _numbers, value); }
        }
        public bool Symbols
        {
            get { return _symbols; }
            set { Set(ref _symbols, value); }
        }
        public string Password
        {
            get { return _password; }
            set { Set(ref _password, value); }
        }
        /// <summary>
        /// Only OK sets this flag, so it stays false if the dialog is left any other way.
        /// </summary>
        public bool IsGenerated;

        public GeneratePasswordViewModel()
        {
            OKCommand = CatchCommand(OK);
            GenerateCommand = CatchCommand(Calculate);
        }

        Task Calculate()
        {
            StringBuilder sb = new StringBuilder();
            char[] extra = new char[] { '!', '$', '%', '&', '£', '?' };
            // chars holds one kind number per position (1 lowercase, 2 uppercase, 3 digit, 4
            // symbol), and pos lists the positions not yet assigned a kind.
            int[] chars = new int[Size];
            List<int> pos = new List<int>();
            for (int i = 0; i < Size; i++)
            {
                pos.Add(i);
            }
            List<int> kinds = new List<int>();
            // Every enabled kind can be drawn, but a slot is guaranteed only while one is free.
            // With Size 2, only the first two enabled kinds are guaranteed.
            for (int i = 1; i <= 4; i++)
            {
                if (IsEnabled(i))
                {
                    kinds.Add(i);
                    if (pos.Count > 0)
                    {
                        int pick = RandomNumberGenerator.GetInt32(pos.Count);
                        chars[pos[pick]] = i;
                        pos.RemoveAt(pick);
                    }
                }
            }
            // With no kind enabled, both loops are skipped and Password becomes an empty string;
            // Size 0 also gives an empty string. For example, Size 16 with all kinds on reserves
            // four distinct positions, one per kind, and draws each of the other twelve from the
            // four kinds.
            if (kinds.Count > 0)
            {
                for (int i = 0; i < pos.Count; i++)
                {
                    // GetInt32(0, n) returns a value from 0 to n - 1, so every enabled kind is
                    // equally likely for each free position.
                    chars[pos[i]] = kinds[RandomNumberGenerator.GetInt32(0, kinds.Count)];
                }
                for (int i = 0; i < chars.Length; i++)
                {
                    int c;
                    if (chars[i] == 1) //lowercase
                        c = 'a' + RandomNumberGenerator.GetInt32(0, 26);
                    else if (chars[i] == 2) //uppercase
                        c = 'A' + RandomNumberGenerator.GetInt32(0, 26);
                    else if (chars[i] == 3) //numbers
                        c = '0' + RandomNumberGenerator.GetInt32(10);
                    else //extra chars
                        c = extra[RandomNumberGenerator.GetInt32(extra.Length)];
                    sb.Append((char)c);
                }
            }
            Password = sb.ToString();
            // The work is synchronous, and the returned task is already complete.
            return Task.FromResult(0);
        }

        bool IsEnabled(int kind)
        {
            bool ok = false;
            if (kind == 1) //lowercase
                ok = Lowercase;
            else if (kind == 2) //uppercase
                ok = Uppercase;
            else if (kind == 3) //numbers
                ok = Numbers;
            else if (kind == 4) //extra chars
                ok = Symbols;
            // Any kind number outside 1 to 4 counts as disabled.
            return ok;
        }

        Task OK()
        {
            IsGenerated = true;
            NavigationService.Back();
            return Task.FromResult(0);
        }
    }
}
