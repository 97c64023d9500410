namespace Dramevio.Core {
    /// <summary>
    /// A component whose opacity the fade actions drive, from 0 (hidden) to 1 (opaque).
    /// </summary>
    public interface ITransparent {
        float Opacity { get; set; }
        void SetOpacity (float opacity);
    }
}
