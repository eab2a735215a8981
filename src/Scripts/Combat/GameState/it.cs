public class it<TSpawn, TCharacter> {
    public TSpawn spawnPoint;
    public TCharacter character;

    public it(TSpawn spawnPoint, TCharacter character) {
        this.spawnPoint = spawnPoint;
        this.character = character;
    }
}
