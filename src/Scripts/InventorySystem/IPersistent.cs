public interface IPersistent
{
    void PersistentSave();
}
