// Marks every ISBN (13 digits starting 978 or 979, or 10 digits after the label "ISBN"; check digit
// valid) and DOI in the page's text with a small button; a click asks the picker to import it
// (garvetroPicker.fetch).
var garvetroIsbnDetector = {
    pattern: /(10\.\d{4,9}\/[^\s"'<>]+)|(ISBN(?:-1[03])?:?\s*)?((?:97[89][\- ]?)?\d[\d\- ]{7,15}[\dXx])/gi,
    normalizeIsbn: function (text, labelled) {
        var digits = text.replace(/[\- ]/g, "").toUpperCase();
        var i, sum = 0;
        if (labelled && digits.length == 10 && /^\d{9}[\dX]$/.test(digits)) {
            for (i = 0; i < 10; i++)
                sum += (10 - i) * (digits.charAt(i) == "X" ? 10 : parseInt(digits.charAt(i), 10));
            return sum % 11 == 0 ? digits : null;
        }
        if (digits.length == 13 && /^97[89]\d{10}$/.test(digits)) {
            for (i = 0; i < 13; i++)
                sum += (i % 2 == 0 ? 1 : 3) * parseInt(digits.charAt(i), 10);
            return sum % 10 == 0 ? digits : null;
        }
        return null;
    },
    // The identifiers in a text, in order: { index, length, id }.
    find: function (text) {
        var found = [], match, id;
        this.pattern.lastIndex = 0;
        while ((match = this.pattern.exec(text)) != null) {
            if (match[1]) {
                // Punctuation that ends a sentence is not part of the DOI.
                id = match[1].replace(/[.,;:)\]]+$/, "");
            } else {
                id = this.normalizeIsbn(match[3], !!match[2]);
            }
            if (id)
                found.push({ index: match.index, length: match[0].length, id: id });
        }
        return found;
    },
    createButton: function (id) {
        var button = document.createElement("a");
        button.className = "garvetroPickerId";
        button.href = "#";
        button.title = "Garvetro Picker: " + id;
        button.innerText = "[+]";
        button.style.cssText = "margin-left:2px;font-size:smaller;text-decoration:none";
        button.onclick = function () {
            garvetroPicker.fetch(id);
            return false;
        };
        return button;
    },
    mark: function (node) {
        var found = this.find(node.nodeValue), i, rest = node;
        // From the last to the first, so the earlier offsets stay valid.
        for (i = found.length - 1; i >= 0; i--) {
            rest = node.splitText(found[i].index + found[i].length);
            node.parentNode.insertBefore(this.createButton(found[i].id), rest);
        }
    },
    walk: function (element) {
        var child, next, tag;
        for (child = element.firstChild; child != null; child = next) {
            next = child.nextSibling;
            if (child.nodeType == 3) {
                if (!next || next.className != "garvetroPickerId")
                    this.mark(child);
            } else if (child.nodeType == 1) {
                tag = child.tagName.toLowerCase();
                if (tag != "script" && tag != "style" && tag != "textarea" && tag != "input" &&
                    child.className != "garvetroPickerId")
                    this.walk(child);
            }
        }
    }
};
function detectISBNNodes() {
    if (document.body)
        garvetroIsbnDetector.walk(document.body);
}
