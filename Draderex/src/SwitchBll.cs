/*
 * Models a switch as a fixed array of push buttons, each holding function, destination, long-press
 * address and command strings plus a set of table command entries. The constructors fill every
 * array slot and set every string to empty, so no element or string starts out null.
 */
namespace Draderex
{
    //CLASSE compresiva delle conf di uno sw
    public class SwitchBll
    {
       

        /// <summary>
        /// Three buttons by default; zero gives an empty array, and a negative count throws when
        /// the array is created.
        /// </summary>
        public SwitchBll(int NumberOfButton =3)
        {
            Button = new PushButton[NumberOfButton];
            for (int i = 0; i < Button.Length; i++)
            {
                Button[i] = new PushButton();
            }
        }
        public PushButton[] Button { get; set; }
        public class PushButton
        {
            public PushButton()
            {
                strButtonFunction = "";
                strButtonDestination = "";
                strButtonAddressLongPush = "";
                strButtonCommandLongPush = "";
                // Always five entries per button, unlike the button count, which the caller
                // chooses.
                ButtonTableCommands = new PushButton.TableCommands[5];
                for (int i = 0; i < ButtonTableCommands.Length; i++)
                {
                    ButtonTableCommands[i] = new PushButton.TableCommands();
                } 
            }

            public string strButtonFunction { get; set; }
            public string strButtonDestination { get; set; }
            public TableCommands[] ButtonTableCommands { get; set; }

            public string strButtonAddressLongPush { get; set; }
            public string strButtonCommandLongPush { get; set; }

            public class TableCommands
            {

                public TableCommands()
                {
                    strTableAddress = "";
                    strTableCommand_1 = "";
                    strTableCommand_2 = "";
                }
                public string strTableAddress { get; set; }
                public string strTableCommand_1 { get; set; }
                public string strTableCommand_2 { get; set; }
            }

        }
    }
   
}
