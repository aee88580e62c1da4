// The bar a hunter shows when it found references: text1, the count and text2; a click opens the
// picker's import of the hunter's references.
function initHunterIcon(count, text1, text2) {
    var bar = document.getElementById("garvetroHunterBar");
    if (!bar) {
        bar = document.createElement("div");
        bar.id = "garvetroHunterBar";
        bar.className = "garvetroPickerId";
        bar.style.cssText = "position:fixed;bottom:0;right:0;z-index:2147483647;padding:4px 8px;" +
            "background:#15428b;color:#fff;font:12px Segoe UI,Arial,sans-serif;cursor:pointer";
        bar.onclick = function () {
            garvetroPicker.showHunterMenu();
        };
        document.body.appendChild(bar);
    }
    bar.title = text1;
    bar.innerText = "Garvetro Picker: " + count + (text2 ? " " + text2 : "");
}
