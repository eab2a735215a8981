using System.Collections.Generic;
using UnityEngine;

public interface IIconQueueDataSource {
    IList<IPlayerTurnUINodeDataSource> Nodes { get; }
    bool CanRearrange { get; }
    GameObject GenerateView(int idx);
    void NodeWasClicked(int idx);
    void NodeWasDropped(int idx, PlayerTurnUINode.NodeDragInfo info);
}
