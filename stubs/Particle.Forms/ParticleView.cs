// Stand-in for Particle.Forms (ParticleView), which NuGet does not serve here. Its particles are
// the quiz result's confetti, cosmetic only: with no screen the view holds the settings the page
// gives it and draws nothing.
using Xamarin.Forms;

namespace Particle.Forms
{
    public class ParticleView : View
    {
        public static readonly BindableProperty IsActiveProperty =
            BindableProperty.Create("IsActive", typeof(bool), typeof(ParticleView), false);

        public static readonly BindableProperty IsRunningProperty =
            BindableProperty.Create("IsRunning", typeof(bool), typeof(ParticleView), false);

        public static readonly BindableProperty HasFallingParticlesProperty =
            BindableProperty.Create("HasFallingParticles", typeof(bool), typeof(ParticleView), false);

        public static readonly BindableProperty FallingParticlesPerSecondProperty =
            BindableProperty.Create("FallingParticlesPerSecond", typeof(float), typeof(ParticleView), 0f);
    }
}
