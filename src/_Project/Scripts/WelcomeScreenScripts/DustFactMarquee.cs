/*
 * Cycles random joke quotes through a TextMeshPro label without end. Each quote is revealed word
 * by word, held for the set interval, then removed word by word from the end. A single coroutine
 * started in Awake drives the loop. lastQuote stops the same quote from showing twice in a row.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace _Project.Scripts.WelcomeScreenScripts
{
    public class DustFactMarquee : MonoBehaviour
    {
        /// <summary>
        /// Seconds a fully revealed quote stays on screen before it starts to disappear.
        /// </summary>
        [SerializeField] [Range(0, 20)]
        private float interval = 8f;
        /// <summary>
        /// Total seconds to reveal a quote, shared evenly across its words.
        /// </summary>
        [SerializeField] [Range(0, 5)]
        private float animateIntervalIn = 1f;
        /// <summary>
        /// Total seconds to remove a quote, shared evenly across the words split from the label.
        /// </summary>
        [SerializeField] [Range(0, 5)]
        private float animateIntervalOut = 1f;
        [SerializeField]
        private TextMeshProUGUI dustFactText;
        /// <summary>
        /// Null at first, so any quote passes the repeat check on the first pass.
        /// </summary>
        private string lastQuote;
    
        /// <summary>
        /// The list needs at least two different strings, or the reroll loop in the coroutine never
        /// ends.
        /// </summary>
        private readonly List<string> quotes = new List<string>
        {
            "Another One Bites the Dust.",
            "If you're ever feeling lonely, just remember that there are millions of dust mites living in your bed, keeping you company.",
            "Dust is the ultimate procrastinator, as it always seems to put off cleaning itself.",
            "Dust mites have been known to form \"mafias\" and extort crumbs and dead skin cells from unsuspecting humans.",
            "Dust mites are the only known creatures that can survive in the vacuum of space.",
            "Dust is the ultimate multitasker, as it can simultaneously make your furniture look older and give you allergies.",
            "Dust is the ultimate chameleon, as it can change color to match its surroundings and evade cleaning efforts.",
            "Dust is the ultimate conspiracy theorist, as it is convinced that vacuums are out to get it.",
            "Dust is the ultimate fashionista, as it always stays on trend with the latest styles in dirt and debris.",
            "Dust is the ultimate opportunist, as it always seems to multiply when your cleaning supplies run low.",
            "Dust is the ultimate couch potato, as it can often be found lounging on furniture, taking a break from its busy schedule of accumulating.",
            "Dust is the ultimate philosopher, as it can often be found pondering the meaning of life while clinging to the edges of your bookshelf.",
            "Dust is the ultimate escape artist, as it always seems to find a way to evade cleaning efforts, often reappearing shortly after you've finished cleaning.",
            "Dust is the ultimate comedian, as it can often be found making people laugh with its witty one-liners.",
            "Dust is the ultimate prankster, as it can often be found playing pranks on unsuspecting humans.",
            "Dust is the ultimate daredevil, as it can often be found performing dangerous stunts, such as jumping off of furniture and landing on the floor.",
            "Dust is the great equalizer, eventually, everyone's house will look the same level of dirty.",
            "Dust mites are the ultimate freeloaders, they eat your dead skin cells and don't even have to do the dishes.",
            "Want to make your home feel like a haunted mansion? Just neglect cleaning for a few weeks, the dust will do the trick.",
            "If you're ever feeling lonely, just remember that dust mites are always happy to keep you company.",
            "Dust bunnies are like pets that never need to be fed or walked, but they do need to be vacuumed.",
            "If you're looking for a workout that doesn't require a gym membership, try dusting your entire house.",
            "The best way to avoid dusting? Just wait for it to settle and call it \"vintage patina.\"",
            "Dusting is like playing Whack-a-Mole, just when you think you've got it all, more pops up.",
            "The true test of a relationship is how well you can work together to battle dust bunnies.",
            "Dust is nature's air freshener, it covers up any unwanted smells with a lovely scent of \"old socks and mildew.\"",
            "Dusting is a great way to procrastinate cleaning, just keep telling yourself \"I'll just do a quick dusting\" for hours.",
            "Dust is like a time capsule, it holds memories of all the things you've lost track of.",
            "Dusting is like playing a game of Tetris, trying to fit all the pieces in their right place.",
            "Dust is like a magic trick, it makes your house feel larger as it shrinks your clear space.",
            "Dusting is like a workout for the arms, it's a great way to tone your muscles and make you feel strong and powerful, as long as you don't mind the sneezing and itching.",
            "Dust is like a mystery novel, it leaves behind clues to what went on in your house while you were away.",
            "Dusting is like playing hide-and-seek, except you're always the seeker and the dust is always hiding.",
            "Dust is like a game of Jenga, the more you remove, the more unstable your house becomes.",
            "Dusting is like a treasure hunt, you never know what you might find hidden in the dust (but it's probably just a lost sock)."
        };
        

        private void Awake()
        {
            // The coroutine stops if this object is deactivated. It also needs dustFactText
            // assigned, since it writes to the label immediately.
            StartCoroutine(MarqueeCoroutine());
        }

        private IEnumerator MarqueeCoroutine()
        {
            // The loop never exits, but every pass yields, so the frame is never blocked.
            while (true)
            {
                // The integer Random.Range excludes its maximum, so the index falls between zero
                // and Count minus one.
                var randomQuote = quotes[Random.Range(0, quotes.Count)];
                // Rerolls until the string differs from the previous quote. Strings are compared
                // by value.
                while (randomQuote == lastQuote)
                {
                    randomQuote = quotes[Random.Range(0, quotes.Count)];
                }
                // Clears any editor-set text, because AnimateIn appends to whatever the label
                // holds.
                dustFactText.text = "";
                lastQuote = randomQuote;
                // Yielding an IEnumerator makes Unity run it as a nested coroutine and resume here
                // only when it finishes, so the three phases never overlap.
                yield return AnimateIn(randomQuote);
                yield return new WaitForSeconds(interval);
                yield return AnimateOut();
            }
        }

        private IEnumerator AnimateIn(string quote)
        {
            var words = quote.Split(' ');
            // For example, a ten-word quote with one second to reveal waits 0.1 seconds after each
            // word.
            var timePerWord = animateIntervalIn / words.Length;

            foreach (var word in words)
            {
                // Each word is followed by a space, so the revealed text ends with a trailing
                // space.
                dustFactText.text += word + " ";
                yield return new WaitForSeconds(timePerWord);
            }
        }

        private IEnumerator AnimateOut()
        {
            // Because of the trailing space, Split returns an extra empty entry. "A B " becomes
            // three entries: "A", "B" and "".
            var words = dustFactText.text.Split(' ');
            var timePerWord = animateIntervalOut / words.Length;

            for (var i = 0; i < words.Length; i++)
            {
                // Tracing "A B " with three entries: the first step joins two words into "A B",
                // dropping only the trailing space. The next step gives "A", and the last gives an
                // empty label.
                dustFactText.text = string.Join(" ", words, 0, words.Length - i - 1);
                yield return new WaitForSeconds(timePerWord);
            }
        }
    }
}
