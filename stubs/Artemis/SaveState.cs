// Stand-in for Artemis (unidentified outside product): the SaveState namespace, imported by WorldGraph and unused.
namespace Artemis.SaveState { internal class Placeholder { } }
