/*
 * Builds a carousel page's view tree from its XAML at runtime and binds each named element to a
 * typed field: level image buttons, three Lottie animation views, word frames and labels, and
 * score labels. Each lookup string must match an x:Name in the XAML exactly, and the requested
 * type must match that element's type.
 */
using Lottie.Forms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVel
{
    public partial class Introduction : CarouselPage
    {
        /// <summary>
        /// These fields are assigned only in __InitComponentRuntime and stay null until it runs.
        /// </summary>
        private ImageButton Level1;
        private ImageButton Level2;
        private ImageButton Level3;
        private AnimationView clickHere1;
        private Frame Practice1;
        private Label practice1;
        private AnimationView clickHere2;
        private ImageButton Word1_1;
        private Label WordEng;
        private Label WordSynAR;
        private Label WordSynEN;
        private AnimationView clickHere3;
        private Frame Word1F;
        private Label Word1;
        private Frame Word2F;
        private Label Word2;
        private Frame Word3F;
        private Label Word3;
        private Frame Word4F;
        private Label Word4;
        private Label LabelScore;
        private Label Score;

        /// <summary>
        /// Loads the markup first because FindByName searches the element tree that LoadFromXaml
        /// creates, so a lookup run before it would find nothing.
        /// </summary>
        private void __InitComponentRuntime()
        {
            this.LoadFromXaml(typeof(Introduction));
            Level1 = this.FindByName<ImageButton>("Level1");
            Level2 = this.FindByName<ImageButton>("Level2");
            Level3 = this.FindByName<ImageButton>("Level3");
            clickHere1 = this.FindByName<AnimationView>("clickHere1");
            Practice1 = this.FindByName<Frame>("Practice1");
            // practice1 and Practice1 differ only in case; lookups are case-sensitive, so one
            // binds a Label and the other a Frame.
            practice1 = this.FindByName<Label>("practice1");
            clickHere2 = this.FindByName<AnimationView>("clickHere2");
            Word1_1 = this.FindByName<ImageButton>("Word1_1");
            WordEng = this.FindByName<Label>("WordEng");
            WordSynAR = this.FindByName<Label>("WordSynAR");
            WordSynEN = this.FindByName<Label>("WordSynEN");
            clickHere3 = this.FindByName<AnimationView>("clickHere3");
            Word1F = this.FindByName<Frame>("Word1F");
            Word1 = this.FindByName<Label>("Word1");
            Word2F = this.FindByName<Frame>("Word2F");
            Word2 = this.FindByName<Label>("Word2");
            Word3F = this.FindByName<Frame>("Word3F");
            Word3 = this.FindByName<Label>("Word3");
            Word4F = this.FindByName<Frame>("Word4F");
            Word4 = this.FindByName<Label>("Word4");
            LabelScore = this.FindByName<Label>("LabelScore");
            Score = this.FindByName<Label>("Score");
        }
    }
}
