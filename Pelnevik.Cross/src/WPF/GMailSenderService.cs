/*
 * Builds a Simple MAPI message on a separate STA thread and awaits the result. Attachments are
 * written to files in a new temporary folder, and non-empty addresses become recipients. Both
 * arrays are copied into unmanaged memory just for the MAPISendMail call, and that memory is freed
 * in a finally block whether the call succeeds or throws. A TaskCompletionSource carries the MAPI
 * return code, or the exception, back to the awaiting caller. A code of 0 or a user cancel ends
 * quietly; any other code throws.
 */
namespace Pelnevik.Cross.WPF
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Hands the message to the system's mail program through Simple MAPI, which opens it for the
    /// user to send. The attachments are written to a temporary folder and left there, since some
    /// mail programs read them only when the message is sent.
    /// </summary>
    public class GMailSenderService : IMailSenderService
    {
        /// <summary>
        /// Flags that let MAPI show a logon prompt and open the compose dialog for the user.
        /// </summary>
        private const int MapiLogonUI = 0x1;
        private const int MapiDialog = 0x8;
        /// <summary>
        /// The code MAPI returns when the user cancels; it is not treated as an error.
        /// </summary>
        private const int MapiUserAbort = 1;

        public async Task SendMail(string to, string cc, string bcc, string subject, string body, Dictionary<string, byte[]> attachments)
        {
            // Each call creates a new uniquely named folder, so files from earlier messages are
            // never overwritten.
            var folder = Directory.CreateTempSubdirectory("mail").FullName;
            var files = attachments.Select(x =>
            {
                var path = Path.Combine(folder, x.Key);
                File.WriteAllBytes(path, x.Value);
                // The dictionary key serves as both the file name on disk and the name shown for
                // the attachment.
                return new MapiFileDesc { position = -1, path = path, name = x.Key };
            }).ToArray();
            // Recipient classes 1, 2 and 3 are MAPI's To, Cc and Bcc; empty addresses are dropped,
            // so the user can fill them in the dialog.
            var recipients = new[] { (Class: 1, Address: to), (Class: 2, Address: cc), (Class: 3, Address: bcc) }
                .Where(x => !string.IsNullOrEmpty(x.Address))
                .Select(x => new MapiRecipDesc { recipClass = x.Class, name = x.Address, address = "SMTP:" + x.Address })
                .ToArray();

            var result = new TaskCompletionSource<int>();
            // Simple MAPI wants a thread of its own in a single-threaded apartment.
            var thread = new Thread(() =>
            {
                // The counts must match the arrays, since Free and MAPI both rely on them.
                var message = new MapiMessage { subject = subject, noteText = body, recipCount = recipients.Length, fileCount = files.Length };
                try
                {
                    // If the second conversion throws, the finally block still frees the first; a
                    // pointer that was never set stays zero and is skipped.
                    message.recips = ToNative(recipients);
                    message.files = ToNative(files);
                    result.SetResult(MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MapiLogonUI | MapiDialog, 0));
                }
                catch (Exception ex)
                {
                    result.SetException(ex);
                }
                finally
                {
                    Free<MapiRecipDesc>(message.recips, recipients.Length);
                    Free<MapiFileDesc>(message.files, files.Length);
                }
            });
            // The apartment state must be set before Start; it cannot be changed afterwards.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            var code = await result.Task;
            // Zero is success; a user cancel also ends without error.
            if (code != 0 && code != MapiUserAbort)
            {
                throw new Exception("The mail program could not take the message (MAPI error " + code + ").");
            }
        }

        /// <summary>
        /// Lays the structs end to end in one unmanaged block of size times count, so item i starts
        /// at memory + i * size; an empty array yields a null pointer, which MAPI accepts when the
        /// count is 0.
        /// </summary>
        private static IntPtr ToNative<T>(T[] items) where T : struct
        {
            if (items.Length == 0)
            {
                return IntPtr.Zero;
            }
            var size = Marshal.SizeOf<T>();
            var memory = Marshal.AllocHGlobal(size * items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                // The block is freshly allocated, so there is no old structure to destroy before
                // writing.
                Marshal.StructureToPtr(items[i], memory + i * size, false);
            }
            return memory;
        }

        /// <summary>
        /// DestroyStructure releases the strings that StructureToPtr allocated for each item, and
        /// only then is the block itself freed.
        /// </summary>
        private static void Free<T>(IntPtr memory, int count) where T : struct
        {
            if (memory == IntPtr.Zero)
            {
                return;
            }
            var size = Marshal.SizeOf<T>();
            for (int i = 0; i < count; i++)
            {
                Marshal.DestroyStructure<T>(memory + i * size);
            }
            Marshal.FreeHGlobal(memory);
        }

        /// <summary>
        /// Ansi marshalling matches the single-byte strings that Simple MAPI expects.
        /// </summary>
        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// A class, so it is passed to MAPISendMail by reference; its field order must match the
        /// native message layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }
    }
}
