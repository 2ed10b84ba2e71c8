using UnityEngine;

namespace FireSocket.Packets.Incoming
{
    /// <summary>
    /// The statistics arrays are parallel: index i in each array describes the same entry as
    /// gameOverOrder[i].
    /// </summary>
    public class GameOverCmd : Message
    {
        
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
        /// Deep copy: every array is new, so edits to the clone never reach the original.
        /// </summary>
        public GameOverCmd clone()
        {
            GameOverCmd gocMsg = new GameOverCmd();
            gocMsg.errorCode = errorCode;
            gocMsg.timeout = timeout;
            // Every array is sized by gameOverOrder.Length. If another array is shorter, the loop
            // throws IndexOutOfRangeException; if it is longer, its extra entries are dropped. For
            // example, with 4 players in gameOverOrder and 3 entries in moneys, the copy fails at
            // i = 3.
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
        /// Each array takes its own length from the JSON, and nothing checks that the lengths
        /// match.
        /// </summary>
        public static Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            GameOverCmd msg = new GameOverCmd();
            msg.timeout  = N["timeout"].AsInt;
            
			msg.errorCode  = N["errorCode"].AsInt;
			
			// cnt and arr are reused for every field. A fresh array is allocated each time, so
			// earlier fields keep their own arrays.
			int cnt = 0;
            int [] arr = null;
            
            // A missing key is read here as an empty array, which gives a zero-length result.
            SimpleLongJSON.JSONArray arr_1 = N["gameOverOrder"].AsArray;
            
            cnt = arr_1.Count;
            arr = new int [cnt];
            for(int i=0; i < cnt; i++)
            {
                arr[i] = arr_1[i].AsInt;
            }
            
            msg.gameOverOrder = arr;
            
            SimpleLongJSON.JSONArray arr_2 = N["moneys"].AsArray;
            
            cnt = arr_2.Count;
            arr = new int [cnt];
            for(int i=0; i < cnt; i++)
            {
                arr[i] = arr_2[i].AsInt;
            }
            
            msg.moneys = arr;
            
            SimpleLongJSON.JSONArray arr_3 = N["worths"].AsArray;
            
            cnt = arr_3.Count;
            arr = new int [cnt];
            for(int i=0; i < cnt; i++)
            {
                arr[i] = arr_3[i].AsInt;
            }
            
            msg.worths = arr;
            
            SimpleLongJSON.JSONArray arr_4 = N["doublesrolled"].AsArray;
            
            cnt = arr_4.Count;
            arr = new int [cnt];
            for(int i=0; i < cnt; i++)
            {
                arr[i] = arr_4[i].AsInt;
            }
            
            msg.doublesrolled = arr;
            
            SimpleLongJSON.JSONArray arr_5 = N["jailvisits"].AsArray;
            
            cnt = arr_5.Count;
            arr = new int [cnt];
            for(int i=0; i < cnt; i++)
            {
                arr[i] = arr_5[i].AsInt;
            }
            
            msg.jailvisits = arr;
            
            SimpleLongJSON.JSONArray arr_6 = N["rentspaid"].AsArray;
            
            cnt = arr_6.Count;
            arr = new int [cnt];
            for(int i=0; i < cnt; i++)
            {
                arr[i] = arr_6[i].AsInt;
            }
            
            msg.rentspaid = arr;
            
            SimpleLongJSON.JSONArray arr_7 = N["rentsreceived"].AsArray;
            
            cnt = arr_7.Count;
            arr = new int [cnt];
            for(int i=0; i < cnt; i++)
            {
                arr[i] = arr_7[i].AsInt;
            }
            
            msg.rentsreceived = arr;
			// playTimeSecs is a whole number of seconds; 125 means two minutes five seconds.
			msg.playTimeSecs  = N["playTimeSecs"].AsInt;
			msg.isCapitalWin  = N["isCapitalWin"].AsBool;
			msg.isRentalWin  = N["isRentalWin"].AsBool;
             return msg;
         }
     }
     
     
 }
