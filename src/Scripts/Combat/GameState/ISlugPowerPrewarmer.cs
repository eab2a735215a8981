public interface ISlugPowerPrewarmer {
    void PrewarmSlugPower(SlugPower power);
}
