/*
 * Carries end-of-game results: a gameOverOrder array, six more int arrays (moneys, worths,
 * doublesrolled, jailvisits, rentspaid, rentsreceived), a play time in seconds and two win flags.
 * Deserialize reads each array from the JSON key of the same name with its own loop. clone makes a
 * deep copy and treats all seven arrays as parallel, sizing every one by gameOverOrder.Length.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
    public class GameOverCmd : Message
    {
        
        /// <summary>
        /// The length of this array sets how many entries clone copies from every array.
        /// </summary>
        public int[] gameOverOrder { get; set; }
        public int[] moneys { get; set; }
        public int[] worths { get; set; }
        public int[] doublesrolled { get; set; }
        public int[] jailvisits { get; set; }
        public int[] rentspaid { get; set; }
        public int[] rentsreceived { get; set; }
        public int playTimeSecs { get; set; }
        public bool isCapitalWin { get; set; }
        public bool isRentalWin { get; set; }
        
        
        /// <summary>
        /// The arrays are stored by reference, so later changes the caller makes to them show
        /// through this message. errorCode and timeout are not set.
        /// </summary>
        public GameOverCmd(int[] gameOverOrder, int[] moneys, int[] worths, int[] doublesrolled, int[] jailvisits,
            int[] rentspaid, int[] rentsreceived, int playTimeSecs, bool isCapitalWin, bool isRentalWin)
        {
            this.gameOverOrder = gameOverOrder;
            this.moneys = moneys;
            this.worths = worths;
            this.doublesrolled = doublesrolled;
            this.jailvisits = jailvisits;
            this.rentspaid = rentspaid;
            this.rentsreceived = rentsreceived;
            this.playTimeSecs = playTimeSecs;
            this.isCapitalWin = isCapitalWin;
            this.isRentalWin = isRentalWin;
        }

        public GameOverCmd()
        {
            
        }

        /// <summary>
        /// Builds a deep copy by allocating new arrays and filling them element by element, so the
        /// copy's arrays can be edited without touching this message. Every array is sized by
        /// gameOverOrder.Length: with 4 entries there, each copied array gets 4 slots and reads
        /// indices 0 to 3 of its source. Each source array must therefore hold at least that many
        /// entries, and any beyond that count are not copied.
        /// </summary>
        public GameOverCmd clone()
        {
            GameOverCmd gocMsg = new GameOverCmd();
            gocMsg.errorCode = errorCode;
            gocMsg.timeout = timeout;
            gocMsg.gameOverOrder = new int[gameOverOrder.Length];
            gocMsg.moneys = new int[gameOverOrder.Length];
            gocMsg.worths = new int[gameOverOrder.Length];
            gocMsg.doublesrolled = new int[gameOverOrder.Length];
            gocMsg.jailvisits = new int[gameOverOrder.Length];
            gocMsg.rentspaid = new int[gameOverOrder.Length];
            gocMsg.rentsreceived = new int[gameOverOrder.Length];
            gocMsg.playTimeSecs = playTimeSecs;
            gocMsg.isCapitalWin = isCapitalWin;
            gocMsg.isRentalWin = isRentalWin;
            for (int i = 0; i < gameOverOrder.Length; i++)
            {
                gocMsg.gameOverOrder[i] = gameOverOrder[i];
                gocMsg.moneys[i] = moneys[i];
                gocMsg.worths[i] = worths[i];
                gocMsg.doublesrolled[i] = doublesrolled[i];
                gocMsg.jailvisits[i] = jailvisits[i];
                gocMsg.rentspaid[i] = rentspaid[i];
                gocMsg.rentsreceived[i] = rentsreceived[i];
            }

            return gocMsg;
        }

        /// <summary>
        /// Each array's length comes from its own JSON array, so nothing here makes moneys or the
        /// others match gameOverOrder in length.
        /// </summary>
        public static Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            GameOverCmd msg = new GameOverCmd();
            msg.timeout  = N["timeout"].AsInt;
            
			msg.errorCode  = N["errorCode"].AsInt;
			
			int cnt = 0;
            // arr is replaced with a new array before each loop. Reusing one instance would leave
            // every field sharing the same storage.
            int [] arr = null;
            
            SimpleLongJSON.JSONArray gameOverOrderJSON = N["gameOverOrder"].AsArray;
            
            cnt = gameOverOrderJSON.Count;
            arr = new int [cnt];
            for(int i=0; i < cnt; i++)
            {
                arr[i] = gameOverOrderJSON[i].AsInt;
            }
            
            msg.gameOverOrder = arr;
            
            SimpleLongJSON.JSONArray moneysJSON = N["moneys"].AsArray;
            
            cnt = moneysJSON.Count;
            arr = new int [cnt];
            for(int i=0; i < cnt; i++)
            {
                arr[i] = moneysJSON[i].AsInt;
            }
            
            msg.moneys = arr;
            
            SimpleLongJSON.JSONArray worthsJSON = N["worths"].AsArray;
            
            cnt = worthsJSON.Count;
            arr = new int [cnt];
            for(int i=0; i < cnt; i++)
            {
                arr[i] = worthsJSON[i].AsInt;
            }
            
            msg.worths = arr;
            
            // The JSON key is lower case like the field name, even though the local variable is
            // camel-cased.
            SimpleLongJSON.JSONArray doublesRolledJSON = N["doublesrolled"].AsArray;
            
            cnt = doublesRolledJSON.Count;
            arr = new int [cnt];
            for(int i=0; i < cnt; i++)
            {
                arr[i] = doublesRolledJSON[i].AsInt;
            }
            
            msg.doublesrolled = arr;
            
            SimpleLongJSON.JSONArray jailVisitsJSON = N["jailvisits"].AsArray;
            
            cnt = jailVisitsJSON.Count;
            arr = new int [cnt];
            for(int i=0; i < cnt; i++)
            {
                arr[i] = jailVisitsJSON[i].AsInt;
            }
            
            msg.jailvisits = arr;
            
            SimpleLongJSON.JSONArray rentsPaidJSON = N["rentspaid"].AsArray;
            
            cnt = rentsPaidJSON.Count;
            arr = new int [cnt];
            for(int i=0; i < cnt; i++)
            {
                arr[i] = rentsPaidJSON[i].AsInt;
            }
            
            msg.rentspaid = arr;
            
            SimpleLongJSON.JSONArray rentsReceivedJSON = N["rentsreceived"].AsArray;
            
            cnt = rentsReceivedJSON.Count;
            arr = new int [cnt];
            for(int i=0; i < cnt; i++)
            {
                arr[i] = rentsReceivedJSON[i].AsInt;
            }
            
            msg.rentsreceived = arr;
			// The scalar values are read after all the arrays. Each reads its own key, so their
			// order does not affect the result.
			msg.playTimeSecs  = N["playTimeSecs"].AsInt;
			msg.isCapitalWin  = N["isCapitalWin"].AsBool;
			msg.isRentalWin  = N["isRentalWin"].AsBool;
             return msg;
         }
     }
     
     
 }
