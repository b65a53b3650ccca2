/*
 * Holds one card's working accuracy and action parameters next to their starting values. Modifiers
 * can change the working values while percent changes are measured from the starting ones.
 */
using System;
using System.Collections.Generic;
using SelroVan.GameData;

namespace SelroVan.Actions
{
    public class CardActionMutableData
    {
        public int accuracy;

        public int initialAccuracy;

        public int[] parameters;

        public int[] initialParameters;

        public CardActionMutableData(CardData card, CardData.ActionType actionType, int[] actionParameters)
        {
            // With a null card or a null parameter array, the constructor returns early, so
            // accuracy stays 0 and both arrays stay null.
            if (card == null || actionParameters == null)
                return;

            accuracy = card.accuracy;
            initialAccuracy = card.accuracy;

            parameters = new int[actionParameters.Length];

            initialParameters = new int[actionParameters.Length];

            actionParameters.CopyTo(parameters, 0);
            actionParameters.CopyTo(initialParameters, 0);
        }
    }
}
