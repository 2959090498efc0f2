/*
 * Reports whether the gamer on a controller may buy content: false with no profile or no Live
 * sign-in, otherwise their purchase privilege.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;

namespace ArrowInTheKnee
{
    public static class PlayerIndexExtensions
    {
        public static bool CanBuyGame(this PlayerIndex player)
        {
            SignedInGamer thePlayer = Gamer.SignedInGamers[player];

            if ( null == thePlayer ){ return false; }

            if ( false == thePlayer.IsSignedInToLive ){ return false; }
 
            return thePlayer.Privileges.AllowPurchaseContent;
        }
    }
}
