public class SpawnAssignment<TSpawn, TCharacter> {
    public TSpawn spawnPoint;
    public TCharacter character;

    public SpawnAssignment(TSpawn spawnPoint, TCharacter character) {
        this.spawnPoint = spawnPoint;
        this.character = character;
    }
}
