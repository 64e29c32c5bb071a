// Stand-in for Futile, the game's 2D renderer: nodes in containers, sprites with their atlas
// elements, and the tail's triangle mesh. Nothing is drawn to a screen.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FNode
{
    public FContainer container;
    public void MoveInFrontOfOtherNode(FNode other) => Move(other, 1);
    public void MoveBehindOtherNode(FNode other) => Move(other, 0);

    void Move(FNode other, int after)
    {
        if (container == null || other.container != container) return;
        container.children.Remove(this);
        container.children.Insert(container.children.IndexOf(other) + after, this);
    }
}

public class FContainer : FNode
{
    public readonly List<FNode> children = new();

    public void AddChild(FNode node)
    {
        node.container?.children.Remove(node);
        children.Add(node);
        node.container = this;
    }
}

public class FAtlasElement(string name)
{
    public readonly string name = name;
}

public class FAtlasManager
{
    // The elements of the game's atlases that the player's sprites use.
    readonly Dictionary<string, FAtlasElement> elements = new[] { "Futile_White", "Body", "Hips", "Head", "tinyStar", "BioSpear1", "BioSpear2", "BioSpear3" }
        .ToDictionary(name => name, name => new FAtlasElement(name));

    public FAtlasElement GetElementWithName(string name) => elements.TryGetValue(name, out var e) ? e : throw new KeyNotFoundException("No atlas element named " + name);
}

public static class Futile
{
    public static readonly FAtlasManager atlasManager = new();
}

public class FSprite(string elementName, bool quadType = true) : FNode
{
    public FAtlasElement element = Futile.atlasManager.GetElementWithName(elementName);
    public float x, y, rotation, scaleX = 1f, scaleY = 1f, anchorY = 0.5f;
    public Color color = Color.white;
}

public class TriangleMesh(string elementName, int vertexCount) : FSprite(elementName)
{
    public Vector2[] vertices = new Vector2[vertexCount];
    public Color[] verticeColors, shownColors;
    public bool customColor;

    /// <summary>Shows the vertex colours as they are now (none when custom colours are off).</summary>
    public void Refresh() => shownColors = customColor ? (Color[])verticeColors.Clone() : null;
}
