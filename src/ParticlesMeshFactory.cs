using UnityEngine;

[CreateAssetMenu]
public class ParticlesMeshFactory : MeshProvider {
    /// <summary>
    /// Cells of the sprite sheet across and down.
    /// </summary>
    public int SpritesX = 1;
    public int SpritesY = 1;
    /// <summary>
    /// Quads per point: below 1 it is the chance of a quad, above 1 several quads per point.
    /// </summary>
    public float AmountMultiplier = 1f;
    public bool EncodeNormal;
    public bool EncodeRandom;
    public bool EncodeColors = true;

    public override LineMeshBase CreateMesh() {
        return new ParticlesMesh(SpritesX, SpritesY, AmountMultiplier, EncodeNormal, EncodeRandom, EncodeColors);
    }
}
