// The list of references a hunter's scan() returns: the picker reads count() and getReference(i),
// each entry with shortTitle and id.
function References() {
    this.items = [];
}
References.prototype.add = function (shortTitle, id) {
    this.items.push({ shortTitle: shortTitle, id: id });
};
References.prototype.count = function () {
    return this.items.length;
};
References.prototype.getReference = function (index) {
    return this.items[index];
};
