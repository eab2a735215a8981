using System.Collections.Generic;

public interface ISlugPowerDeck {
    IList<SlugPower> CardsInHand { get; }
    IList<SlugPower> CardsInDeck { get; }
    void DrawCards(int toDraw, SlugPowerDeckLocation from);
    void RedrawHand();
}
